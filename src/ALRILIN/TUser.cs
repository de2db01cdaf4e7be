/*
 * Holds the user fields returned by a login, builds them from a JSON string with parseLoginRet,
 * and joins them into one line of text with print.
 */
using System.Collections.Generic;
using ALRILIN.MiniJSON;

namespace ALRILIN
{
    public class TUser
    {
        // 用户ID
        public string uId;
        // 用户名称
        public string uName;
        // 用户的Token 
        public string uToken;
        //绑定指引参数
        public const int TYPE_GOOGLE = 1;
        /// <summary>
        /// Values expected in uBindType; parseLoginRet stores whatever integer the JSON holds
        /// without checking it against these.
        /// </summary>
        public const int TYPE_FACEBOOK = 2;
        public const int TYPE_TWITTER = 3;
        public const int TYPE_GUEST = 4;
        public int uBindType;

        public bool uIsVerify = false;
        public string uBirth = "";

        public string print()
        {
            return "uId = " + uId + " , uName = " + uName + " , uToken = " + uToken + ", uBindType = " + uBindType + " , uIsVerify = " + uIsVerify + " , uBirth = " + uBirth;
        }

        /// <summary>
        /// Returns null when the deserialized value is not a string-keyed dictionary. Each key is
        /// optional: a missing one leaves uId, uName and uToken null, uBindType 0, uIsVerify false
        /// and uBirth empty.
        /// </summary>
        public static TUser parseLoginRet(string retJson)
        {
            object jsonObj = Json.Deserialize(retJson);
            Dictionary<string, object> dict = jsonObj as Dictionary<string, object>;
            if (dict != null)
            {
                TUser userInfo = new TUser();
                if (dict.ContainsKey("uId"))
                {
                    userInfo.uId = dict["uId"].ToString();
                }

                if (dict.ContainsKey("uName"))
                {
                    userInfo.uName = dict["uName"].ToString();
                }

                if (dict.ContainsKey("uToken"))
                {
                    userInfo.uToken = dict["uToken"].ToString();
                }
                if (dict.ContainsKey("uBindType"))
                {
                    string result = dict["uBindType"].ToString();
                    // The value goes through its text form, so 2 and "2" both give 2; text that is
                    // not an integer makes int.Parse throw, and the exception leaves this method.
                    userInfo.uBindType = int.Parse(result);
                }

                if (dict.ContainsKey("uIsVerify"))
                {
                    string result = dict["uIsVerify"].ToString();   
                    // bool.Parse ignores letter case, so it accepts "true" or "True", and throws
                    // on anything else, for example "1".
                    userInfo.uIsVerify = bool.Parse(result);
                }

                if (dict.ContainsKey("uBirth")) 
                {
                    userInfo.uBirth = dict["uBirth"].ToString();
                }

                return userInfo;
            }

            return null;
        }
    }
}
