/*
 * Uploads the device calendars to the server as month-sized slices, and lets the user pick which
 * calendars take part. Init asks for calendar read permission on the main thread, then fills Items
 * with one entry per device calendar. It takes each entry's enabled flag from the
 * InternalCalendarsSetting dictionary in settings. Sync builds slices from the enabled calendars
 * and drops those whose key and checksum already sit in InternalCalendarSlices. It then asks the
 * server for its checksums, uploads what differs, and stores the checksums of uploaded slices back
 * in settings. The tokenSource field ties the upload together: SendSlice cancels it on a Forbidden
 * reply, and every later step checks that token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Keeps every member of the class through the Xamarin linker, since the members are reached
    /// through interfaces and bindings rather than direct calls.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CalendarSyncService : ICalendarSyncService, INotifyPropertyChanged
    {
        private readonly ICalendarService calendar;
        private readonly IRestClientService client;
        private readonly ISettingsService settings;
        private readonly IDialogService dialog;
        private readonly INavigationService navigation;
        /// <summary>
        /// Created anew by each public Sync call and read by SendSlice, which cancels it to stop
        /// the uploads still queued.
        /// </summary>
        private CancellationTokenSource tokenSource;
        private bool isInitialized;
        private bool isSynchronizing;
        private double progress;
        private ObservableCollection<CalendarSettingModel> items;

        /// <summary>
        /// Every dependency comes from App.Container, so the container must be built before this
        /// class is constructed.
        /// </summary>
        public CalendarSyncService()
        {
            this.calendar = App.Container.Resolve<ICalendarService>();
            this.client = App.Container.Resolve<IRestClientService>();
            this.settings = App.Container.Resolve<ISettingsService>();
            this.dialog = App.Container.Resolve<IDialogService>();
            this.navigation = App.Container.Resolve<INavigationService>();
            this.IsInitialized = false;
            this.IsSynchronizing = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region public properties

        /// <summary>
        /// CanSynchronize has no setter of its own, so both this setter and the IsSynchronizing
        /// setter raise its change notice alongside their own.
        /// </summary>
        public bool IsInitialized
        {
            get => this.isInitialized;
            set
            {
                if (this.isInitialized == value)
                {
                    return;
                }

                this.isInitialized = value;
                OnPropertyChanged(nameof(this.CanSynchronize));
                OnPropertyChanged();
            }
        }

        public bool IsSynchronizing
        {
            get => this.isSynchronizing;
            set
            {
                if (this.isSynchronizing == value)
                {
                    return;
                }

                this.isSynchronizing = value;
                OnPropertyChanged(nameof(this.CanSynchronize));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only after Init has filled Items and while no sync is running.
        /// </summary>
        public bool CanSynchronize => this.IsInitialized && !this.IsSynchronizing;

        public double Progress
        {
            get => this.progress;
            set
            {
                if (this.progress == value)
                {
                    return;
                }

                this.progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The static Equals call compares references for ObservableCollection, so assigning a new
        /// collection raises the change even when its contents match.
        /// </summary>
        public ObservableCollection<CalendarSettingModel> Items
        {
            get => this.items;
            set
            {
                if (Equals(this.items, value))
                {
                    return;
                }

                this.items = value;
                this.OnPropertyChanged();
            }
        }
        #endregion public properties

        #region private properties

        /// <summary>
        /// Falls back to an empty string when settings or DeviceInfo is null, and this value feeds
        /// every checksum computed here.
        /// </summary>
        private string DeviceId => this.settings?.DeviceInfo?.DeviceId ?? string.Empty;
        #endregion private properties

        public async Task Init()
        {
            // The private Init runs its work on the main thread and completes once Items is filled.
            await Task.Run(() => this.Init(CancellationToken.None));
        }

        /// <summary>
        /// Checks the permission without prompting the user.
        /// </summary>
        public async Task<bool> HasCalendarPermission() =>
            await Permissions.CheckStatusAsync<Permissions.CalendarRead>() ==
            PermissionStatus.Granted;

        /// <summary>
        /// Returns true only when read access ends up granted.
        /// </summary>
        public async Task<bool> RequestPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.CalendarRead>();

            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // On iOS a denied permission is not prompted again here; the user is offered the
            // system settings screen instead, and the method returns false whether or not they
            // open it.
            if (status == PermissionStatus.Denied && Device.RuntimePlatform == "iOS")
            {
                bool showSettings = await this.dialog.ConfirmAsync
                (
                    Resource.Msg_Calendar_Permissions,
                    Resource.Oops_Label,
                    Resource.OpenSettings_Label,
                    Resource.Message_Cancel);

                if (showSettings)
                {
                    Device.BeginInvokeOnMainThread(AppInfo.ShowSettingsUI);
                }

                return false;
            }

            status = await Permissions.RequestAsync<Permissions.CalendarRead>();

            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Runs the private Sync on a thread-pool thread, so a caller on the UI thread is not
        /// blocked while slices are generated.
        /// </summary>
        public async Task Sync()
        {
            // The source is kept in a field so SendSlice can cancel the whole upload on a
            // Forbidden response. Each call replaces it with a new one. The returned task completes
            // when the sync has ended.
            await Task.Run
            (
                async () =>
                {
                    this.tokenSource = new CancellationTokenSource();
                    await this.Sync(this.tokenSource.Token);
                }
            );
        }

        /// <summary>
        /// Only clears the flag, so the next Init rebuilds Items from the device calendars; Items
        /// itself stays as it was until then.
        /// </summary>
        public void Reset() => this.IsInitialized = false;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region private methods

        /// <summary>
        /// Completes without loading anything when permission is refused or when Items is already
        /// loaded.
        /// </summary>
        private async Task Init(CancellationToken cancellationToken)
        {
            // The permission dialogs and the Items update run on the main thread; this completes
            // when they have run.
            await Device.InvokeOnMainThreadAsync
            (
                async () =>
                {
                    // Without permission IsInitialized stays false, so CanSynchronize stays false.
                    if (!await this.RequestPermission())
                    {
                        return;
                    }

                    if (this.IsInitialized)
                    {
                        return;
                    }

                    App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(Init));

                    var calendars = await this.calendar.GetCalendarsAsync(cancellationToken);
                    // The command below reaches the service through this weak reference, and does
                    // nothing if the target is gone.
                    var weakThis = new WeakReference<CalendarSyncService>(this);

                    // A calendar with no entry in InternalCalendarsSetting starts disabled.
                    var calendarSettings = calendars.Select
                    (
                        c => new CalendarSettingModel
                        {
                            Id = c.Id,
                            Name = c.Name,
                            AccountName = c.AccountName,
                            AccountType = c.AccountType,
                            SyncEnabled = this.settings.InternalCalendarsSetting.ContainsKey(c.Id)
                                ? this.settings.InternalCalendarsSetting[c.Id]
                                : false,
                            ChangedCommand = new Command
                            (
                                async () =>
                                {
                                    if (weakThis.TryGetTarget(out var service))
                                    {
                                        // Rewrites the whole setting from the current Items, so
                                        // every calendar's flag is stored, not just the one that
                                        // changed, before the new sync starts.
                                        service.settings.InternalCalendarsSetting = this.Items.ToDictionary(cs => cs.Id, cs => cs.SyncEnabled);
                                        await service.Sync();
                                    }
                                }
                            )
                        }
                    );

                    this.Items = new ObservableCollection<CalendarSettingModel>(calendarSettings);
                    this.IsInitialized = true;
                }
            );
        }

        /// <summary>
        /// Does nothing while another sync runs or when no calendar is enabled; All on an empty
        /// settings dictionary is true, so nothing is synced before any flag has been stored.
        /// </summary>
        private async Task Sync(CancellationToken cancellationToken)
        {
            if (this.IsSynchronizing
                || this.settings.InternalCalendarsSetting.All(c => !c.Value))
            {
                return;
            }

            try
            {
                App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(Sync));

                // Setting the flag first makes a second call that arrives during this run return
                // at the check above.
                this.IsSynchronizing = true;
                this.Progress = 0;

                // This returns without reloading once IsInitialized is true, else once Items is filled.
                await this.Init(cancellationToken);

                // Filter just enabled calendars
                var enabledCalendars = this.Items.Where(c => c.SyncEnabled).Select(c => (CalendarModel)c).ToList();

                var changedSlices = this.GenerateCalendarSlices(enabledCalendars, cancellationToken);

                // Progress goes 0, 0.25, 0.5, 0.75 across the stages, and the finally block sets
                // it to 1 whether the run succeeds or fails.
                this.Progress += 0.25;
                var existingSlices = await this.GetServerCalendarSlices(changedSlices, cancellationToken);

                this.Progress += 0.25;
                // Keeps only the changed slices that the server's list does not already hold by
                // CalendarSliceModel.Comparer; an empty server list means all of them are sent.
                var slicesToSend = changedSlices.Except(existingSlices, new CalendarSliceModel.Comparer()).ToList();

                this.Progress += 0.25;
                var sentSlices = await this.SendCalendarSlices(slicesToSend, cancellationToken);

                // Synchronize settings
                this.SynchronizeCalendarSliceSettings(sentSlices);
            }
            catch (AggregateException)
            {
            }
            catch (Exception)
            {
                // An AggregateException ends the run without a failure date; any other exception
                // records the time of failure.
                this.settings.LastCalendarSyncFailDate = DateTime.Now;
            }
            finally
            {
                // Runs on every path so the UI sees the run finish and a later Sync is allowed
                // again.
                this.Progress = 1;
                this.IsSynchronizing = false;
            }
        }

        /// <summary>
        /// Returns the slices that need checking against the server, oldest first. The 24 oldest
        /// months carry an empty payload, and the 15 newest are built from real events. A slice is
        /// left out when settings already hold its key with the same checksum.
        /// </summary>
        private IList<CalendarSliceModel> GenerateCalendarSlices(IList<CalendarModel> calendars, CancellationToken cancellationToken)
        {
            if (calendars == null || calendars.Count == 0 || cancellationToken.IsCancellationRequested)
            {
                return new List<CalendarSliceModel>();
            }

            App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(GenerateCalendarSlices),
                $"{calendars?.Count}"
            );

            var calendarSlices = new List<CalendarSliceModel>();

            // Generate slices for the past 3 years = 36 months
            var numberOfMonths = 36;

            // Example: on 15 May 2024 this gives 15 May 2021, and the next line moves it to 1 May
            // 2021, so every slice spans whole calendar months.
            var startDate = DateTime.Today.AddMonths(-numberOfMonths);
            startDate = new DateTime(startDate.Year, startDate.Month, 1);

            // For the first 24 msonths of the calendar, generate the checksum without creating the payload.
            var ommitted = Enumerable.Range(0, 24)
                                     .Select
                                     (
                                         monthDiff =>
                                         {
                                             // These older months send only a checksum for an
                                             // empty payload; after one successful upload the
                                             // stored checksum matches and they are filtered out.
                                             var slice =
                                                 new CalendarSliceModel
                                                 {
                                                     StartDate = DateTime.SpecifyKind
                                                         (startDate.AddMonths(monthDiff), DateTimeKind.Local),
                                                     EndDate = DateTime.SpecifyKind
                                                         (startDate.AddMonths(monthDiff + 1), DateTimeKind.Local),
                                                     Payload = new List<CalendarEventModel>()
                                                 };
                                             // The checksum depends on the device id, so the same
                                             // month read on another device gives a different
                                             // stored value.
                                             slice.CheckSumForDevice(this.DeviceId);

                                             return slice;
                                         }
                                     )
                                     .Where
                                     (
                                         calendarSlice =>
                                             !this.settings.InternalCalendarSlices
                                                  .Any(existingSlice => existingSlice.Key == calendarSlice.Key &&
                                                                        existingSlice.Value == calendarSlice.CheckSum)
                                     );

            calendarSlices.AddRange(ommitted);

            // Months 24 to 38 from the start date: with a start of 1 May 2021 these run from 1 May
            // 2023 to 1 August 2024, covering the past year, the current month and the next two
            // months.
            var generated = Enumerable.Range(24, 15)
                                     .Select
                                      (
                                          monthDiff =>
                                              this.GenerateCalendarSlice
                                                  (calendars, startDate.AddMonths(monthDiff), startDate.AddMonths(monthDiff + 1), cancellationToken)
                                      )
                                     .Where(calendarSlice => calendarSlice != null && calendarSlice.StartDate > DateTime.MinValue)
                                     .Where
                                     (
                                         calendarSlice =>
                                             !this.settings.InternalCalendarSlices
                                                  .Any(existingSlice => existingSlice.Key == calendarSlice.Key &&
                                                                        existingSlice.Value == calendarSlice.CheckSum)
                                     );

            // Both sequences are lazy, so event reading and the settings lookups happen here as
            // AddRange enumerates them.
            calendarSlices.AddRange(generated);

            return calendarSlices;
        }


        /// <summary>
        /// Returns a slice with StartDate of DateTime.MinValue when there are no calendars, when
        /// cancellation was requested, or when reading fails; GenerateCalendarSlices drops such
        /// slices.
        /// </summary>
        private CalendarSliceModel GenerateCalendarSlice(IList<CalendarModel> calendars, DateTime startDate, DateTime endDate, CancellationToken cancellationToken)
        {
            if (calendars == null || calendars.Count == 0 || cancellationToken.IsCancellationRequested)
            {
                return new CalendarSliceModel
                {
                    StartDate = DateTime.MinValue,
                    EndDate = DateTime.MinValue,
                    Payload = new List<CalendarEventModel>()
                };
            }

            App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(GenerateCalendarSlice),
                $"{calendars?.Count}, {startDate.ToString()}, {endDate.ToString()}"
            );

            var calendarEvents = new List<CalendarEventModel>();

            // Get the events of all calendars 1 month before the start and 1 month after the end for aesthetic purposes
            var tasks =
                calendars
                    .Select
                    (
                        async (calendar) =>
                        {
                            // The calendars are read at the same time, each task adding its events
                            // to the shared list.
                            var events = await this.GetCalendarEvents(calendar, startDate.AddMonths(-1), endDate.AddMonths(1), cancellationToken);
                            // The calendars' reads may end at the same time on different threads.
                            lock (calendarEvents)
                            {
                                calendarEvents.AddRange(events);
                            }

                            return calendar;
                        }
                    )
                    .ToArray();

            try
            {
                // Blocks until every calendar is read; a cancelled token or any failed read lands
                // in the catch below.
                Task.WaitAll(tasks, cancellationToken);
            }
            catch (Exception)
            {
                return new CalendarSliceModel
                {
                    StartDate = DateTime.MinValue,
                    EndDate = DateTime.MinValue,
                    Payload = new List<CalendarEventModel>()
                };
            }

            // The wider read window is trimmed back to startDate and endDate by
            // OptimizeCalendarEvents.
            var result = new CalendarSliceModel
            {
                StartDate = DateTime.SpecifyKind(startDate, DateTimeKind.Local),
                EndDate = DateTime.SpecifyKind(endDate, DateTimeKind.Local),
                Payload = OptimizeCalendarEvents(calendarEvents, startDate, endDate)
            };

            // The checksum is computed only after the payload is final, so any change to the
            // optimized events changes it.
            result.CheckSumForDevice(this.DeviceId);

            return result;
        }

        /// <summary>
        /// Copies each device event's start and end into OrgStartTime and OrgEndTime along with
        /// title and location; a null calendar or a cancelled token gives an empty list.
        /// </summary>
        private async Task<IList<CalendarEventModel>> GetCalendarEvents(CalendarModel calendar, DateTime startDate, DateTime endDate, CancellationToken cancellationToken)
        {
            if (calendar == null || cancellationToken.IsCancellationRequested)
            {
                return new List<CalendarEventModel>();
            }

            App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(GetCalendarEvents),
                $"{calendar?.Name}, {startDate}, {endDate}"
            );

            // The service call gets the token as well, so a cancellation can also stop the read
            // itself.
            var events = await this.calendar.GetEventsForCalendarAsync(calendar, startDate, endDate, cancellationToken);

            return events.Select
                         (
                             calendarEvent => new CalendarEventModel
                             {
                                 OrgStartTime = calendarEvent.StartTime,
                                 OrgEndTime = calendarEvent.EndTime,
                                 Title = calendarEvent.Title,
                                 Location = calendarEvent.Location
                             }
                         )
                         .ToList();
        }

        /// <summary>
        /// Turns the raw events into the payload for one month. Each event is expanded through
        /// SplitEvents and duplicates are removed by CalendarEventModel.Comparer. Only parts that
        /// lie fully inside the month are kept, and parts with the same start time are combined.
        /// Back-to-back parts that match are then merged into one.
        /// </summary>
        private static IList<CalendarEventModel> OptimizeCalendarEvents(IList<CalendarEventModel> eventsToOptimize, DateTime startDate, DateTime endDate)
        {
            // Hands back the same list object when it is empty, and null when given null.
            if (eventsToOptimize == null || eventsToOptimize.Count == 0)
            {
                return eventsToOptimize;
            }

            App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(OptimizeCalendarEvents),
                $"{eventsToOptimize?.Count}"
            );

            // Within a group of equal start times the titles are joined with ", " and a repeated
            // title is skipped, so "A", "B", "A" becomes "A, B"; location and end time come from
            // the group's first entry.
            return eventsToOptimize
                // Split each event to multiple parts if needed
                .Aggregate((IEnumerable<CalendarEventModel>)new List<CalendarEventModel>(), (acumulator, next) => acumulator.Union(next.SplitEvents, new CalendarEventModel.Comparer()))
                // Order by date
                .OrderBy(e => e.StartTime)
                // Keep just the events that lie inside the requested interval
                .Where(e => (e.StartTime >= startDate && e.EndTime <= endDate))
                // Group events by start time
                .GroupBy(current => current.StartTime, (startTime, group) =>
                    new CalendarEventModel
                    {
                        Title = group.Aggregate("", (acumulator, next) => acumulator.Length > 0 ? (acumulator.Split(new[] { ", " }, StringSplitOptions.None).Contains(next.Title) ? acumulator : $"{acumulator}, {next.Title}") : next.Title),
                        Location = group.First().Location,
                        StartTime = DateTime.SpecifyKind(startTime, DateTimeKind.Local),
                        EndTime = DateTime.SpecifyKind(group.First().EndTime, DateTimeKind.Local),
                    })
                 .OrderBy(c => c.StartTime)
                 .ToList()
                 // Merge consecutive events that are identical
                 .Aggregate(new List<CalendarEventModel>(), (acumulator, next) =>
                 {
                     // Check to merge consecutive events that are identical
                     var last = acumulator.LastOrDefault();
                     // Example: 09:00–10:00 "A" at room 1 followed by 10:00–11:00 "A" at room 1
                     // become a single 09:00–11:00 entry; a gap, or a different title or location,
                     // keeps them apart.
                     if (last != null
                         && last.Location == next.Location
                         && last.Title == next.Title
                         && last.EndTime == next.StartTime)
                     {
                         // Changes the entry already in the result list, so a third matching part
                         // that follows extends it again.
                         last.EndTime = DateTime.SpecifyKind(next.EndTime, DateTimeKind.Local);
                     }
                     else
                     {
                         acumulator.Add(next);
                     }

                     return acumulator;
                 });
        }

        /// <summary>
        /// Returns the server's slices for the given keys, or an empty list on empty input,
        /// cancellation, or a status other than Ok; an empty result means nothing is treated as
        /// already on the server.
        /// </summary>
        private async Task<IList<CalendarSliceModel>> GetServerCalendarSlices(IList<CalendarSliceModel> slicesToCheck, CancellationToken cancellationToken)
        {
            if (slicesToCheck == null || slicesToCheck.Count == 0 || cancellationToken.IsCancellationRequested)
            {
                return new List<CalendarSliceModel>();
            }

            App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(GetServerCalendarSlices),
                $"{slicesToCheck?.Count}"
            );

            // Sends the keys as one comma-separated string in a single request.
            var input = string.Join(",", slicesToCheck.Select(t => t.Key).ToArray());
            if (string.IsNullOrEmpty(input))
            {
                return new List<CalendarSliceModel>();
            }

            var results = await this.client.GetCalendarSliceChecksums(input, cancellationToken);

            if (results.Status != GARTEDORRestStatus.Ok)
            {
                return new List<CalendarSliceModel>();
            }

            return results.Data;
        }

        /// <summary>
        /// Returns the same list it was given on every path; each slice's IsSynchronized flag is
        /// what records whether its upload succeeded.
        /// </summary>
        private async Task<IList<CalendarSliceModel>> SendCalendarSlices(IList<CalendarSliceModel> slicesToSend, CancellationToken cancellationToken)
        {
            if (slicesToSend == null || !slicesToSend.Any() || cancellationToken.IsCancellationRequested)
            {
                return slicesToSend;
            }

            try
            {
                App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(SendCalendarSlices),
                    $"{slicesToSend?.Count}"
                );

                // Upload 1 tasks at a time to not overload the server
                var uploadSlicetasks = new List<Task>();
                // The tasks are created unstarted, so the throttling extension decides when each
                // one starts; each blocks on SendSlice until its upload ends.
                slicesToSend.ForEach
                (
                    slice => uploadSlicetasks.Add(new Task(() => this.SendSlice(slicesToSend, slice, cancellationToken).Wait()))
                );

                // A slice whose upload threw keeps IsSynchronized false, and so does every slice
                // skipped after cancellation.
                await uploadSlicetasks.StartAndWaitAllThrottledAsync(1);

                return slicesToSend;
            }
            catch (Exception)
            {
                // The slices are returned as they are: those not uploaded stay unsynchronized, so
                // SynchronizeCalendarSliceSettings records the failure.
                return slicesToSend;
            }
        }

        /// <summary>
        /// Marks the matching slice in the shared list on success; a Forbidden reply cancels the
        /// sync-wide token source, so every later SendSlice returns at the first check.
        /// </summary>
        private async Task SendSlice(IList<CalendarSliceModel> slicesToSend, CalendarSliceModel slice, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var response = await this.client.SendCalendarSlice(slice, cancellationToken);

            if (response.Status == GARTEDORRestStatus.Ok)
            {
                // Looks the slice up by key in the list passed in, so the flag lands on the object
                // that SynchronizeCalendarSliceSettings reads.
                slicesToSend.FirstOrDefault(s => s.Key == slice.Key).IsSynchronized = true;
            }
            // If the server responded with forbidden status code, stop the process.
            else if (response.Status ==  GARTEDORRestStatus.Forbidden && !cancellationToken.IsCancellationRequested)
            {
                // Other statuses leave the slice unsynchronized without stopping the remaining
                // uploads.
                this.tokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Stores the checksum of each uploaded slice under its key, so later runs skip unchanged
        /// months. It then sets either the success date or the failure date. An empty list counts
        /// as success.
        /// </summary>
        private void SynchronizeCalendarSliceSettings(IList<CalendarSliceModel> sentSlices)
        {
            // Clear the last failure date.
            this.settings.LastCalendarSyncFailDate = DateTime.MinValue;

            if (sentSlices == null || sentSlices.Count == 0)
            {
                // Mark the sync date even if there is nothing to send.
                // This way the app will not attempt re-sync just after starting the app.
                this.settings.LastCalendarSyncDate = DateTime.Now;

                return;
            }

            App.Logger.Debug(nameof(CalendarSyncService) + "." + nameof(SynchronizeCalendarSliceSettings),
                $"{sentSlices?.Count}"
            );

            // Select is used here only for its side effect, and ToList forces it to run over every
            // slice.
            sentSlices
                .Select
                (
                    slice =>
                    {
                        if (slice.IsSynchronized)
                        {
                            if (this.settings.InternalCalendarSlices.ContainsKey(slice.Key))
                            {
                                this.settings.InternalCalendarSlices[slice.Key] = slice.CheckSum;
                            }
                            else
                            {
                                this.settings.InternalCalendarSlices.Add(slice.Key, slice.CheckSum);
                            }
                        }

                        return slice;
                    }
                )
                .ToList();

            // Save the changed dictionary
            var calendarSlices = new Dictionary<string, string>(this.settings.InternalCalendarSlices);
            // Assigning a fresh copy runs the InternalCalendarSlices setter, not only a change to
            // the dictionary that the getter returned.
            this.settings.InternalCalendarSlices = calendarSlices;

            // A single slice that failed marks the whole run as failed and leaves
            // LastCalendarSyncDate unchanged; the slices that did upload still keep their stored
            // checksums.
            if (sentSlices.Any(slice => !slice.IsSynchronized))
            {
                this.settings.LastCalendarSyncFailDate = DateTime.Now;
            }
            else
            {
                this.settings.LastCalendarSyncDate = DateTime.Now;
            }
        }
        #endregion private methods
    }
}
