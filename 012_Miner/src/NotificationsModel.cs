/*
 * Once mining starts, runs three environment checks and turns their results into user
 * notifications. It also keeps an unread flag in settings. The constructor watches the main model;
 * the first time State becomes a MiningState it builds the miner, driver and Windows-version
 * checkers, then detaches so this happens only once. Each checker's Watch is started by a one-shot
 * timer on the dispatcher, at 1, 1.5 and 2 seconds. Each result handler either sends a
 * notification under a fixed key or revokes that same key, so the latest result decides what is
 * shown. Any addition to the collection marks notifications unread until ReadNotifications clears
 * the flag.
 */
using Miner.Models;
using Miner.Models.Base;
using Miner.Notifications;
using Miner.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Miner
{
    public class NotificationsModel : BindableBase
    {
        IObservableNotifications notifications;
        /// <summary>
        /// Taken from the factory once, in the constructor; every send and revoke in this class
        /// goes through this one provider.
        /// </summary>
        INotificationProvider notificationProvider;
        MainModel mainModel;
        SettingsModel settingsModel;
        /// <summary>
        /// The three checker fields stay null until the first MiningState is seen.
        /// </summary>
        MinerPresenseChecker minerChecker;
        DriverChecker driverChecker;
        WindowsVersionChecker windowsVersionChecker;

        public NotificationsModel(
            IObservableNotifications notifications,
            INotificationProviderFactory notificationProviderFactory,
            MainModel mainModel,
            SettingsModel settingsModel)
        {
            this.notifications = notifications;
            this.notificationProvider = notificationProviderFactory.NotificationProvider;
            this.mainModel = mainModel;
            this.settingsModel = settingsModel;
            ((INotifyCollectionChanged)this.Notifications).CollectionChanged += NotificationsModel_CollectionChanged;

            mainModel.PropertyChanged += MainModel_PropertyChanged;
        }

        void MainModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The check uses the new value, not just the property name. State changes to other
            // states are ignored, and the subscription stays until mining is actually entered.
            if (e.PropertyName == "State" && mainModel.State is MiningState)
            {
                initMinerPresenseChecker();
                initDriverChecker();
                initWindowsVersionChecker();

                // Detaching here means a later return to MiningState cannot build the checkers a
                // second time or attach their events twice.
                mainModel.PropertyChanged -= MainModel_PropertyChanged;
            }
        }

        void NotificationsModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                settingsModel.GotUnreadNotifications = true;
            }
        }

        public ReadOnlyObservableCollection<Notification> Notifications => notifications.Notifications;

        public void CloseNotification(string key)
        {
            // Takes the same key the send used, such as "missingMiners", "oldDriver" or
            // "oldWindows".
            notificationProvider.RevokeNotification(key);
        }

        public void ReadNotifications()
        {
            settingsModel.GotUnreadNotifications = false;
        }

        private void initMinerPresenseChecker()
        {
            minerChecker = new MinerPresenseChecker();

            minerChecker.MinerPresenseChanged += MinerChecker_MinerPresenseChanged;
            // The handler is attached before Watch is scheduled, so the first result has a
            // subscriber. The 1 s delay, against 1.5 s and 2 s for the other checkers, spaces the
            // three checks apart.
            Observable.Timer(TimeSpan.FromSeconds(1)).ObserveOnDispatcher().Subscribe(n => minerChecker.Watch());
        }
        private void MinerChecker_MinerPresenseChanged(object sender, List<string> missingMiners)
        {
            // As in the other two handlers, all provider calls are made inside
            // DispatchUtil.Invoke.
            DispatchUtil.Invoke(() =>
            {
                // Null means nothing is missing. A list is joined with ", ", so ["a", "b", "c"]
                // gives "a, b, c".
                if (missingMiners != null)
                {
                    var missingMinersStr = missingMiners.Aggregate((a, b) => a + ", " + b);
                    // The else branch and CloseNotification revoke this fixed key.
                    notificationProvider.SendNotification(new Notification
                    {
                        Key = "missingMiners",
                        Title = Strings.MissingMinersTitle,
                        Body = string.Format(Strings.MissingMinersBody, missingMinersStr),
                        Actions = new List<NotificationAction> { new NotificationAction {
                            // This key identifies the button; nothing in this class reacts to it.
                            Key = "missingMinersAction",
                            Caption = Strings.MissingMinersButton
                        } }
                    });
                }
                else
                {
                    notificationProvider.RevokeNotification("missingMiners");
                }
            });
        }

        private void initDriverChecker()
        {
            driverChecker = new DriverChecker();

            driverChecker.DriversChecked += DriverChecker_DriversChecked;
            Observable.Timer(TimeSpan.FromSeconds(1.5)).ObserveOnDispatcher().Subscribe(n => driverChecker.Watch());
        }
        private void DriverChecker_DriversChecked(object sender, DriverCheckResult e)
        {
            DispatchUtil.Invoke(() =>
            {
                // Vendor picks both the name put into the body and the action key. Any vendor
                // other than the first enum value is treated as the second one.
                if (e.ShouldBeUpdated)
                {
                    notificationProvider.SendNotification(new Notification
                    {
                        Key = "oldDriver",
                        Title = Strings.OldDriverTitle,
                        Body = string.Format(Strings.OldDriverBody, e.Vendor == GpuVendor.Nvidia ? "NVIDIA" : "AMD"),
                        Actions = new List<NotificationAction> { new NotificationAction {
                            Key = e.Vendor == GpuVendor.Nvidia ? "updateDriverNvidiaAction" : "updateDriverAmdAction",
                            Caption = Strings.UpdateDriverButton
                        } }
                    });
                }
                else
                {
                    notificationProvider.RevokeNotification("oldDriver");
                }
            });
        }

        private void initWindowsVersionChecker()
        {
            windowsVersionChecker = new WindowsVersionChecker();

            windowsVersionChecker.WindowsVersionChecked += WindowsVersionChecker_WindowsVersionChecked;
            Observable.Timer(TimeSpan.FromSeconds(2)).ObserveOnDispatcher().Subscribe(n => windowsVersionChecker.Watch());
        }
        /// <summary>
        /// True sends the "oldWindows" notification; false revokes it.
        /// </summary>
        private void WindowsVersionChecker_WindowsVersionChecked(object sender, bool notSupported)
        {
            DispatchUtil.Invoke(() =>
            {
                if (notSupported)
                {
                    notificationProvider.SendNotification(new Notification
                    {
                        Key = "oldWindows",
                        Title = Strings.OldWindowsTitle,
                        Body = Strings.OldWindowsBody,
                        Actions = new List<NotificationAction> { new NotificationAction {
                            Key = "updateWindowsAction",
                            Caption = Strings.UpdateWindowsButton
                        } }
                    });
                }
                else
                {
                    notificationProvider.RevokeNotification("oldWindows");
                }
            });
        }


        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
