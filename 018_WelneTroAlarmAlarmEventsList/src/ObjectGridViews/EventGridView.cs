/*
 * Keeps the events shown by a grid view in an observable collection that the view binds to, with a
 * three-level index by top-level server ID, server number and event ID for lookups. Adding inserts
 * new records at the top and updates the Alarm of a record that is already indexed. Removal goes
 * through the index, so only indexed records leave the collection. Config changes toggle reception
 * from the shared event settings, and UpdateView hands records to an overridable TryUpdateView.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using WelneTro.Alarm.AlarmEventsList.Config;
using WelneTro.Alarm.AlarmEventsList.Utility;
using VCom.Windows;

namespace WelneTro.Alarm.AlarmEventsList.ObjectGridViews
{
    public class EventGridView : AlarmEventGridView
    {
        #region Field

        /// <summary>
        /// Maps TopLevelServerID → ServerNO → ID → record. Every record in here is also in
        /// EventRecordCollection, and inner dictionaries are kept after they become empty.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<UInt64, EventRecord>>> m_eventRecordDic;

        #endregion

        #region DependencyProperty

        /// <summary>
        /// The default is null, so each instance assigns its own collection in the constructor
        /// rather than sharing one default object.
        /// </summary>
        public static readonly DependencyProperty EventRecordCollectionProperty =
            DependencyProperty.Register("EventRecordCollection", typeof(ObservableCollection<EventRecord>),
                                        typeof(EventGridView), new UIPropertyMetadata(null));

        #endregion DependencyProperty

        #region Property

        public ObservableCollection<EventRecord> EventRecordCollection
        {
            get { return (ObservableCollection<EventRecord>)GetValue(EventRecordCollectionProperty); }
            set
            {
                SetValue(EventRecordCollectionProperty, value);
            }
        }

        #endregion Property

        #region constructor

        public EventGridView()
        {
            this.m_eventRecordDic = new Dictionary<int, Dictionary<int, Dictionary<UInt64, EventRecord>>>();
            this.EventRecordCollection = new ObservableCollection<EventRecord>();
        }

        #endregion

        #region Function

        /// <summary>
        /// Null input is ignored, and ServerNO must hold a value or .Value throws. A new ID goes
        /// into the index and at index 0 of the collection, so the newest record appears first. A
        /// known ID only copies Alarm onto the stored instance, which keeps its position and object
        /// identity.
        /// </summary>
        protected void AddOrUpdateEventRecord(EventRecord eventRecord)
        {
            if (eventRecord != null)
            {
                EventRecord existingEventRecord = null;
                Dictionary<int, Dictionary<UInt64, EventRecord>> topLeverServerIDInfo;
                if (!this.m_eventRecordDic.TryGetValue(eventRecord.TopLevelServerID, out topLeverServerIDInfo))
                {
                    topLeverServerIDInfo = new Dictionary<int, Dictionary<ulong, EventRecord>>();
                    this.m_eventRecordDic.Add(eventRecord.TopLevelServerID, topLeverServerIDInfo);
                }

                Dictionary<UInt64, EventRecord> serverNOInfo;
                if (!topLeverServerIDInfo.TryGetValue(eventRecord.ServerNO.Value, out serverNOInfo))
                {
                    serverNOInfo = new Dictionary<UInt64, EventRecord>();
                    topLeverServerIDInfo.Add(eventRecord.ServerNO.Value, serverNOInfo);
                }

                if (!serverNOInfo.TryGetValue(eventRecord.ID, out existingEventRecord))
                {
                    serverNOInfo.Add(eventRecord.ID, eventRecord);
                    EventRecordCollection.Insert(0,eventRecord);
                }
                else
                {
                    // Passing the same instance again needs no copy.
                    if (existingEventRecord != eventRecord)
                    {
                        existingEventRecord.Alarm = eventRecord.Alarm;
                    }
                }
            }
        }

        protected void RemoveEventRecord(EventRecord eventRecord)
        {
            if (eventRecord != null)
            {
                RemoveEventRecord(eventRecord.TopLevelServerID, eventRecord.ServerNO.Value, eventRecord.ID);
            }
        }

        /// <summary>
        /// Does nothing when any level of the index is missing. The inner dictionaries are left in
        /// place even after they are emptied.
        /// </summary>
        protected void RemoveEventRecord(int topLevelServerID, int serverNO, UInt64 eventRecordID)
        {
            EventRecord eventRecord;
            Dictionary<int, Dictionary<UInt64, EventRecord>> topLeverServerIDInfo;
            Dictionary<UInt64, EventRecord> serverNOInfo;
            if (this.m_eventRecordDic.TryGetValue(topLevelServerID, out topLeverServerIDInfo))
            {
                if (topLeverServerIDInfo.TryGetValue(serverNO, out serverNOInfo))
                {
                    if (serverNOInfo.TryGetValue(eventRecordID, out eventRecord))
                    {
                        serverNOInfo.Remove(eventRecord.ID);
                        // Collection removal is by reference and takes time linear in the
                        // collection's length.
                        this.EventRecordCollection.Remove(eventRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Public entry to the protected removal, for callers outside the class hierarchy.
        /// </summary>
        public void RemoveEventRecordAnyWay(int topLevelServerID, int serverNO, UInt64 eventRecordID)
        {
            RemoveEventRecord(topLevelServerID, serverNO, eventRecordID);
        }

        /// <summary>
        /// Removes every record under one top-level server from the collection and drops that
        /// server's whole branch of the index; other servers' records are untouched. Removing from
        /// m_eventRecordDic inside the loop is allowed, because the loop enumerates the inner
        /// dictionaries, not the outer one.
        /// </summary>
        public void ClearEventRecord(int topLevelServerID)
        {
            Dictionary<int, Dictionary<UInt64, EventRecord>> topLeverServerIDInfo;
            if (this.m_eventRecordDic.TryGetValue(topLevelServerID, out topLeverServerIDInfo))
            {
                foreach (KeyValuePair<int, Dictionary<ulong, EventRecord>> item in topLeverServerIDInfo)
                {
                    Dictionary<UInt64, EventRecord> serverNOInfo = item.Value;
                    foreach (KeyValuePair<ulong, EventRecord> serverInfo in serverNOInfo)
                    {
                        this.EventRecordCollection.Remove(serverInfo.Value);
                    }

                    this.m_eventRecordDic.Remove(topLevelServerID);
                }
            }
        }

        /// <summary>
        /// Clears the index and the collection together, keeping them in step.
        /// </summary>
        public void ClearEventRecord()
        {
            this.m_eventRecordDic.Clear();
            this.EventRecordCollection.Clear();
        }

        public virtual void TryUpdateView(EventRecord eventRecord)
        {
        }

        /// <summary>
        /// Records that are not EventRecord reach TryUpdateView as null through the as-cast. The
        /// base TryUpdateView ignores everything, so derived views decide what to show.
        /// </summary>
        public override void UpdateView(AlarmEventRecord eventEventRecord)
        {
            TryUpdateView(eventEventRecord as EventRecord);
        }

        #endregion Function

        #region ProcessConfigChanged

        protected override void ProcessConfigChanged(AlarmEventConfig.ConfigChangedEventArgs e)
        {
            // Bit test on the flags: Event | Alarm, as sent by the configure window, matches.
            // Alarm alone or CarEvent alone leaves IsReceiveData as it was.
            if ((e.ConfigType & AlarmEventConfig.ConfigType.Event) == AlarmEventConfig.ConfigType.Event)
            {
                this.IsReceiveData = AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent;
            }
        }

        #endregion ProcessConfigChanged
    }
}
