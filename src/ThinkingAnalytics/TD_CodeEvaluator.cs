/*
 * Models analytics events as a base record holding a name, a property dictionary, a time, an
 * optional type and one extra id string. The three subclasses each fix EventType in their
 * constructor and use ExtraId differently. First events get their id afterwards through
 * SetFirstCheckId, while updatable and overwritable events take it as a constructor argument. A
 * plain base instance leaves EventType null.
 */
using System.Collections.Generic;

namespace ThinkingAnalytics {
    /// <summary>
    /// 事件类型基类
    /// </summary>
    public class ThinkingAnalyticsEvent
    {
        public enum Type{
            FIRST,
            UPDATABLE,
            OVERWRITABLE
        };
        
        /// <summary>
        /// Keeps the caller's dictionary reference as given, so later edits by the caller show up
        /// in Properties.
        /// </summary>
        public ThinkingAnalyticsEvent(string eventName, Dictionary<string, object> properties)
        {
            EventName = eventName;
            Properties = properties;
        }
        
        /// <summary>
        /// Nullable so a plain base event can carry no type; the subclasses set it at construction.
        /// </summary>
        public Type? EventType { get; set; }

        public string EventName { get;}

        public Dictionary<string,object> Properties{ get;}

        public System.DateTime EventTime {get;set;}

        /// <summary>
        /// One slot with two meanings: the first-check id for first events, and the event id for
        /// updatable and overwritable ones.
        /// </summary>
        public string ExtraId { get; set; }

    }
    
    /// <summary>
    /// 首次事件
    /// </summary>
    public class TDFirstEvent : ThinkingAnalyticsEvent
    {
        public TDFirstEvent(string eventName,Dictionary<string, object> properties) : base(eventName,properties)
        {
            EventType = Type.FIRST;
        }
        
        /// <summary>
        /// Until this is called, a first event's ExtraId stays null.
        /// </summary>
        public void SetFirstCheckId(string firstCheckId)
        {
            ExtraId = firstCheckId;
        }
    }

    /// <summary>
    /// 可更新事件
    /// </summary>
    public class TDUpdatableEvent : ThinkingAnalyticsEvent
    {
        
        public TDUpdatableEvent(string eventName,Dictionary<string, object> properties, string eventId) : base(eventName,properties)
        {
            EventType = Type.UPDATABLE;
            ExtraId = eventId;
        }
    }

    /// <summary>
    /// 可重写事件
    /// </summary>
    public class TDOverWritableEvent : ThinkingAnalyticsEvent
    {
        
        public TDOverWritableEvent(string eventName,Dictionary<string, object> properties, string eventId) : base(eventName,properties)
        {
            EventType = Type.OVERWRITABLE;
            ExtraId = eventId;
        }
    }
}
