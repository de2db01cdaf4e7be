// Stand-in for ThinkingAnalytics.ThinkingAnalyticsAPI and IDynamicSuperProperties (ThinkingAnalytics SDK): nothing is sent;
// each call is recorded in Recorded (stand-in-only API, for tests) and logged. Track merges super, dynamic and event
// properties (the event's own win) and adds "#account_id" while an account is logged in.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ThinkingAnalytics
{
    /// <summary>
    /// Only three statics change (the stored super properties, the dynamic source and the account
    /// id), and each public call appends one copied entry to Recorded; unlike the SDK, the user
    /// calls keep no user profile here, so UserSetOnce does not skip a property that is already set
    /// and UserAdd adds nothing to earlier values.
    /// </summary>
    public interface IDynamicSuperProperties
    {
        Dictionary<string, object> GetDynamicSuperProperties();
    }

    public static class ThinkingAnalyticsAPI
    {
        public sealed class Call
        {
            public string Name;
            public Dictionary<string, object> Properties;
        }

        // Track calls are recorded under their event name, the other calls under "#login", "#logout", "#user_set" ...
        public static readonly List<Call> Recorded = new List<Call>();

        static readonly Dictionary<string, object> s_Super = new Dictionary<string, object>();
        static IDynamicSuperProperties s_Dynamic;
        static string s_AccountId;

        public static void Login(string accountId)
        {
            s_AccountId = accountId;
            Record("#login", new Dictionary<string, object> { { "#account_id", accountId } });
        }

        public static void Logout()
        {
            s_AccountId = null;
            Record("#logout", null);
        }

        public static void Track(string eventName)
        {
            Track(eventName, null);
        }

        public static void Track(string eventName, Dictionary<string, object> properties)
        {
            var all = new Dictionary<string, object>(s_Super);
            if (s_Dynamic != null)
                Merge(all, s_Dynamic.GetDynamicSuperProperties());
            Merge(all, properties);
            if (s_AccountId != null)
                all["#account_id"] = s_AccountId;
            Record(eventName, all);
        }

        public static void SetSuperProperties(Dictionary<string, object> superProperties)
        {
            Merge(s_Super, superProperties);
            Record("#set_super_properties", superProperties);
        }

        public static void SetDynamicSuperProperties(IDynamicSuperProperties dynamicSuperProperties)
        {
            s_Dynamic = dynamicSuperProperties;
            Record("#set_dynamic_super_properties", null);
        }

        public static void UserSet(Dictionary<string, object> properties)
        {
            Record("#user_set", properties);
        }

        public static void UserSetOnce(Dictionary<string, object> properties)
        {
            Record("#user_setOnce", properties);
        }

        public static void UserAdd(Dictionary<string, object> properties)
        {
            Record("#user_add", properties);
        }

        static void Merge(Dictionary<string, object> into, Dictionary<string, object> from)
        {
            if (from == null)
                return;
            foreach (var pair in from)
                into[pair.Key] = pair.Value;
        }

        static void Record(string name, Dictionary<string, object> properties)
        {
            var copy = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties);
            Recorded.Add(new Call { Name = name, Properties = copy });
            Debug.Log("[ThinkingAnalytics] " + name + " {" + string.Join(", ", copy.Select(p => p.Key + ": " + p.Value)) + "}");
        }
    }
}
