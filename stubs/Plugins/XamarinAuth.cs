// Stand-in for Xamarin.Auth AccountStore: the device keychain, kept as a JSON file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username) => Username = username;

        public string Username { get; set; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        static readonly object gate = new object();

        /// <summary>
        /// Accounts are kept as plain JSON in the app's personal folder here; Xamarin.Auth keeps
        /// them in the platform's keystore or keychain.
        /// </summary>
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "keychain.json");

        public static AccountStore Create() => new AccountStore();

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (gate)
            {
                return Read().TryGetValue(serviceId, out var accounts)
                    ? accounts.Select(entry => CreateAccount(entry.Key, entry.Value)).ToList()
                    : new List<Account>();
            }
        }

        /// <summary>Adds the account to the service, or replaces the one with the same user name.</summary>
        public void Save(Account account, string serviceId)
        {
            lock (gate)
            {
                var keychain = Read();
                if (!keychain.TryGetValue(serviceId, out var accounts))
                    keychain[serviceId] = accounts = new Dictionary<string, Dictionary<string, string>>();

                accounts[account.Username] = new Dictionary<string, string>(account.Properties);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(keychain));
            }
        }

        static Dictionary<string, Dictionary<string, Dictionary<string, string>>> Read() =>
            File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(File.ReadAllText(FilePath))
                : new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        static Account CreateAccount(string username, Dictionary<string, string> properties)
        {
            var account = new Account(username);
            foreach (var property in properties)
                account.Properties.Add(property.Key, property.Value);
            return account;
        }
    }
}
