namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The back end that talks to the server.
    /// </summary>
    public interface IRestClientProdService : IRestClientService
    {
    }

    /// <summary>
    /// The back end of demo mode, answering from the embedded demo JSON.
    /// </summary>
    public interface IRestClientDemoService : IRestClientService
    {
    }
}
