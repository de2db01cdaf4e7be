// Stand-in for FairyGUI.GuideParam (the game's FairyGUI fork): one guide step bound to a component, read from a JSON
// line of the component's user data ({"guideId": 101, "groupId": 1, "listIndex": -1, "shape": 1}).
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public class GuideParam
    {
        public int guideId;
        public int groupId;
        // The list item to focus, or -1 for the component itself.
        public int listIndex = -1;
        // The page of the guide view's "shape" controller used for the spotlight.
        public int shape;

        public void ParseData(GComponent com, Dictionary<string, object> dic)
        {
            guideId = Read(dic, "guideId", guideId);
            groupId = Read(dic, "groupId", groupId);
            listIndex = Read(dic, "listIndex", listIndex);
            shape = Read(dic, "shape", shape);
        }

        static int Read(Dictionary<string, object> dic, string key, int fallback)
        {
            return dic.TryGetValue(key, out object v) && v != null ? Convert.ToInt32(v) : fallback;
        }
    }
}
