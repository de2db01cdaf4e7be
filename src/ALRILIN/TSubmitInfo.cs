/*
 * Carries one role's data for a submit call and turns it into a JSON string with InfoToJson, which
 * TUManger logs and the Android bridge passes to Java. Every field has a plain getter and setter.
 * The numeric fields start at -1, and the party, last-name and ext strings start with fixed text,
 * so a caller that sets only some fields still sends the rest with these starting values.
 */
using System.Collections.Generic;
using ALRILIN.MiniJSON;

namespace ALRILIN
{
    public class TSubmitInfo
    {
        /// <summary>
        /// roleId, roleName, serverId and serverName have no initializer and stay null until set.
        /// </summary>
        private string roleId;
        private string roleName;
        public string RoleId
        {
            get { return roleId; }
            set { roleId = value; }
        }
        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }

        /// <summary>
        /// -1 is what InfoToJson sends for level, balance and VIP when the caller never set them;
        /// the two time fields below use -1 the same way.
        /// </summary>
        private int roleLevel = -1;
        public int RoleLevel
        {
            get { return roleLevel; }
            set { roleLevel = value; }
        }

        private string serverId;
        public string ServerId
        {
            get { return serverId; }
            set { serverId = value; }
        }

        private string serverName;
        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        private int roleBalance = -1;
        public int RoleBalance
        {
            get { return roleBalance;}
            set { roleBalance = value;}
        }

        private int roleVip = -1;
        public int RoleVip
        {
            get { return roleVip;}
            set { roleVip = value;}
        }

        private string roleParty = "无";
        public string RoleParty
        {
            get { return roleParty;}
            set { roleParty = value;}
        }

        private long roleTimeCreate = -1;
        public long RoleTimeCreate
        {
            get { return roleTimeCreate;}
            set { roleTimeCreate = value;}
        }

        private long roleTimeUp = -1;
        public long RoleTimeUp
        {
            get { return roleTimeUp; }
            set { roleTimeUp = value; }
        }

        private string lastRoleName = "";
        public string LastRoleName
        {
            get { return lastRoleName;}
            set { lastRoleName = value;}
        }

        private string ext = "";
        public string Ext
        {
            get { return ext;}
            set { ext = value;}
        }

        /// <summary>
        /// Builds a fresh dictionary on each call with twelve distinct keys, so Add never meets a
        /// duplicate; for example, a role with only RoleId "r1" set gives roleLevel -1 and
        /// partyName set to the default party text.
        /// </summary>
        public string InfoToJson()
        {
            Dictionary<string,object> dict = new Dictionary<string,object>();
            dict.Add("roleId", RoleId);
            dict.Add("roleName", RoleName);
            dict.Add("roleLevel", RoleLevel);
            dict.Add("serverId", ServerId);
            dict.Add("serverName", ServerName);
            dict.Add("balance", RoleBalance);
            dict.Add("vip", RoleVip);
            dict.Add("partyName", RoleParty);
            dict.Add("ext", Ext);
            dict.Add("createTime", RoleTimeCreate);
            dict.Add("upTime",RoleTimeUp);
            dict.Add("lastRoleName", LastRoleName);
            return Json.Serialize(dict);
        }
    }
}
