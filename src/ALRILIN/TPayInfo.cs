using System.Collections.Generic;
using ALRILIN.MiniJSON;

namespace ALRILIN
{
    /// <summary>
    /// One purchase as handed to the platform; InfoToJson gives the JSON the native pay call
    /// receives. Overseas payments name a goods id, domestic ones a money amount and order name.
    /// </summary>
    public class TPayInfo
    {
        /// <summary>
        /// Numeric fields start at -1 so a value the game never set can be told apart from a real
        /// zero.
        /// </summary>
        public int PayGoodsId { get; set; } = -1;
        public int PayMoney { get; set; } = -1;
        public string PayOrderId { get; set; }
        public string PayOrderName { get; set; }
        public string PayExt { get; set; } = "";
        public string PayRoleId { get; set; }
        public string PayRoleName { get; set; }
        public int PayRoleLevel { get; set; } = -1;
        public string PayServerId { get; set; }
        public string PayServerName { get; set; }
        public int PayRoleVip { get; set; } = -1;
        public int PayRoleBalance { get; set; } = -1;
        /// <summary>
        /// Marks a payment against the platform's test environment.
        /// </summary>
        public bool PayTestEv { get; set; }

        public string InfoToJson()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(TConstants.PAY_GOODS_ID, PayGoodsId);
            dict.Add(TConstants.PAY_MONEY, PayMoney);
            dict.Add(TConstants.PAY_ORDER_ID, PayOrderId);
            dict.Add(TConstants.PAY_ORDER_NAME, PayOrderName);
            dict.Add(TConstants.PAY_EXT, PayExt);
            dict.Add(TConstants.PAY_ROLE_ID, PayRoleId);
            dict.Add(TConstants.PAY_ROLE_NAME, PayRoleName);
            dict.Add(TConstants.PAY_ROLE_LEVEL, PayRoleLevel);
            dict.Add(TConstants.PAY_SERVER_ID, PayServerId);
            dict.Add(TConstants.PAY_SERVER_NAME, PayServerName);
            dict.Add(TConstants.PAY_ROLE_VIP, PayRoleVip);
            dict.Add(TConstants.PAY_ROLE_BALANCE, PayRoleBalance);
            dict.Add(TConstants.PAY_TEST_EV, PayTestEv);
            return Json.Serialize(dict);
        }
    }
}
