/*
 * Notifications shown in the app's notification tab: the checkers send or revoke them by key,
 * the manager keeps one observable list (a send with an existing key replaces that entry) and
 * saves it through its storage so the tab survives a restart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Miner.Notifications
{
    [DataContract]
    public class NotificationAction
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public string Caption { get; set; }
    }

    [DataContract]
    public class Notification
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string Body { get; set; }
        [DataMember] public List<NotificationAction> Actions { get; set; }
    }

    public interface INotificationProvider
    {
        void SendNotification(Notification notification);
        void RevokeNotification(string key);
    }

    public interface INotificationProviderFactory
    {
        INotificationProvider NotificationProvider { get; }
    }

    public interface IObservableNotifications
    {
        ReadOnlyObservableCollection<Notification> Notifications { get; }
    }

    public interface INotificationStorage
    {
        List<Notification> Load();
        void Save(IEnumerable<Notification> notifications);
    }

    /// <summary>Keeps the notifications as JSON in the app's settings key.</summary>
    public class NotificationStorage : INotificationStorage
    {
        public const string NotificationsKey = "NotificationsKey";

        public List<Notification> Load()
        {
            try
            {
                return Storage.Instance.getObject<List<Notification>>(NotificationsKey) ?? new List<Notification>();
            }
            catch (Exception e)
            {
                logger.Debug(e);
                return new List<Notification>();
            }
        }

        public void Save(IEnumerable<Notification> notifications)
        {
            Storage.Instance.setObject(NotificationsKey, notifications.ToList());
        }

        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }

    public class NotificationManager : IObservableNotifications, INotificationProviderFactory, INotificationProvider
    {
        private readonly INotificationStorage storage;
        private readonly ObservableCollection<Notification> notifications;
        private readonly object sync = new object();

        public NotificationManager(INotificationStorage storage)
        {
            this.storage = storage;
            notifications = new ObservableCollection<Notification>(storage.Load());
            Notifications = new ReadOnlyObservableCollection<Notification>(notifications);
        }

        public ReadOnlyObservableCollection<Notification> Notifications { get; }

        public INotificationProvider NotificationProvider => this;

        public void SendNotification(Notification notification)
        {
            lock (sync)
            {
                var index = IndexOf(notification.Key);
                if (index >= 0)
                    notifications[index] = notification;
                else
                    notifications.Add(notification);
                storage.Save(notifications);
            }
        }

        public void RevokeNotification(string key)
        {
            lock (sync)
            {
                var index = IndexOf(key);
                if (index < 0) return;
                notifications.RemoveAt(index);
                storage.Save(notifications);
            }
        }

        private int IndexOf(string key)
        {
            for (int i = 0; i < notifications.Count; i++)
                if (notifications[i].Key == key) return i;
            return -1;
        }
    }
}
