/*
 * Drives the tutorial guide flow: it tracks which guide groups are still unfinished, reads guide
 * markers from UI components and steps through configured guide entries. UpdateGroupGuide builds a
 * map from each unfinished group id to one configured guide id, dropping the groups that
 * GuideModel lists as done. InitGuide parses a component's user data into GuideParam entries,
 * collects marked descendants and calls StartGuide. StartGuide checks conditions built by
 * reflection, reports progress through GuideModel, runs the entry's exec action and focuses the
 * guide view on the marked child. NextGuide then advances along next_id.
 */
using System;
using System.Collections.Generic;
using fastJSON;
using FairyGUI;


public class GuideManager : Singleton<GuideManager>
{
    /// <summary>
    /// Component whose guide params started the current flow; RigistButtonClick searches its
    /// _guideChildren for the focus target. InitGuide sets it only when at least one referenced
    /// group is unfinished.
    /// </summary>
    public GComponent FGUIComp;
    #region  变量
    private GuidePresent gp;
    /// <summary>
    /// Group id passed to the last StartGuide call that found an entry for it in the group map.
    /// </summary>
    private int groupId = 0;
    /// <summary>
    /// Entry currently shown. StartGuide sets it from the group map, and NextGuide replaces it with
    /// each next_id entry found in config.
    /// </summary>
    private config_guide curGuide;
    /// <summary>
    /// Condition objects for curGuide, rebuilt by CreateAllCondition before each CheckAllCondition
    /// call.
    /// </summary>
    private List<ICondition> allCodition;

    //{key:group_id,value:id}
    private Dictionary<int, int> allGroupGuide = null;
    
    /// <summary>
    /// Looks up the presenter registered as "guide" on first use and caches it in gp, so gp itself
    /// stays null until this getter has run once.
    /// </summary>
    private GuidePresent GP
    {
        get
        {
            if (gp == null)
            {
                gp = PresenterMgr.Instance.GetPresenter<GuidePresent>("guide");
            }
            return gp;
        }
    }
    #endregion
    #region 更新数据
    /// <summary>
    /// 刷新引导组的数据
    /// </summary>
    public void UpdateGroupGuide(int id = 0)
    {
        // An id of 0 rebuilds the map from config and saved progress. Any other id removes just
        // that group, which needs a map built earlier, because allGroupGuide starts out null.
        if (id == 0)
        {
            GuideModel model = GP.GetModel<GuideModel>() as GuideModel;
            // Without loaded progress data the map is left as it was (null on first use), so
            // CheckHaveUnFinishGuide then reports false.
            if (model.allGuideData == null) return;
            allGroupGuide = new Dictionary<int, int>();
            foreach (KeyValuePair<int, config_guide> kv in Data.Guides)
            {
                // Only the first key seen for each group is kept. If guides 101 and 102 are both
                // in group 10 and 101 is enumerated first, group 10 maps to 101.
                if (!allGroupGuide.ContainsKey(kv.Value.group_id))
                {
                    allGroupGuide[kv.Value.group_id] = kv.Key;
                }
            }

            // group_list holds the groups already finished, so removing them leaves only the
            // groups still to run.
            var temp = model.allGuideData.group_list;
            
            for (int i = 0; i < temp.Count; i++)
            {
                if (allGroupGuide.ContainsKey(temp[i]))
                {
                    allGroupGuide.Remove(temp[i]);
                }
            }
        }
        else
        {
            if (allGroupGuide.ContainsKey(id))
            {
                allGroupGuide.Remove(id);
            }
        }
    }

    /// <summary>
    /// 检查是否有未完成引导
    /// </summary>
    public bool CheckHaveUnFinishGuide()
    {
        // A map that was never built and an empty map both mean nothing is left to do.
        if (allGroupGuide == null || allGroupGuide.Count == 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 检查引导组是否完成
    /// </summary>
    public bool CheckGroupFinish(int id)
    {
        // Before the map is built no group counts as finished. Afterwards a group is finished
        // exactly when it is absent, which also holds for ids never configured.
        if (allGroupGuide == null)
        {
            return false;
        }
        if (allGroupGuide.ContainsKey(id))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检查某引导是否完成了
    /// </summary>
    public bool CheckGuideFinish(int id)
    {
        config_guide cg = null;
        // Guide ids missing from config count as finished. Otherwise the answer follows the
        // guide's group, so every entry of an unfinished group reads as unfinished.
        if (!Data.Guides.TryGetValue(id,out cg))
        {
            return true;
        }
        if (allGroupGuide.ContainsKey(cg.group_id))
            return false;
        return true;
    }
    
    /// <summary>
    /// 解析数据
    /// </summary>
    public void ParseData(GComponent com)
    {
        // Markers come from baseUserData first and fall back to the string form of data. Each line
        // that starts with '{' is one JSON object.
        if (string.IsNullOrEmpty(com.baseUserData) && com.data == null) return;
        
        string[] all = null;
        if (!string.IsNullOrEmpty(com.baseUserData))
        {
            all = com.baseUserData.Split('\n');
        }
        else if (com.data != null)
        {
            all = com.data.ToString().Split('\n');
        }
        if (all == null) return;

        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].StartsWith("{"))
            {
                Dictionary<string, object> dic = JSON.ToObject<Dictionary<string, object>>(all[i]);
                // A null parse result stops the scan, so later lines of this component are not
                // read.
                if (dic == null) return;
                if (com.guideParam == null)
                {
                    com.guideParam = new List<GuideParam>();
                }
                
                // Each JSON line adds one GuideParam, appended to any params already on the
                // component.
                GuideParam gp = new GuideParam();
                gp.ParseData(com ,dic);
                com.guideParam.Add(gp);
            }
        }
    }
    #endregion
    // 添加子对象到具有引导能力的组件parent
    void AddGuideChild(GComponent parent, GComponent child) {
        if (child.guideParam != null && child.guideParam.Count > 0) {
            for (int i = 0; i < child.guideParam.Count; i++) {
                // A child is added once for each param that names an unfinished guide, so a child
                // with two such ids appears twice in the parent's list.
                if (child.guideParam[i].guideId > 0 &&
                    !GuideManager.Instance.CheckGuideFinish(child.guideParam[i].guideId)) {
                    if (parent._guideChildren == null) {
                        parent._guideChildren = new List<GObject>();
                    }

                    parent._guideChildren.Add(child);
                }
            }
        }
    }


    // 添加子对象到具有引导能力的组件parent
    void FindChildAddGuide(GComponent parent, GObject target) {
        // Targets that are not components are followed only when they are groups, which leads to a
        // scan of the group's parent.
        if (target.asCom == null) {
            if (target.asGroup != null) {
                FindChildGuideAsGroup(parent,target.asGroup);
            }
            return;
        }

        // The root is skipped here because InitGuide has already parsed it.
        if (parent != target) {
            FindChildAddGuide_Last(parent, target);
        }
        GComponent g = target.asCom;
        GComponent child = null;
        // Recursion walks every nested component under target and hands each one to
        // FindChildAddGuide_Last.
        for (int i = 0; i < g._children.Count; i++) {
            if (g._children[i].asCom != null) {
                child = g._children[i].asCom;
                FindChildAddGuide(parent, child);
                FindChildAddGuide_Last(parent, child);
            }
        }
    }

    void FindChildGuideAsGroup(GComponent parent, GGroup target) {
        // Walks all the component children of the group's parent, not just the group's own
        // members.
        for (int i = 0; i < target.parent._children.Count; i++) {
            if (target.parent._children[i].asCom != null) {
                FindChildAddGuide_Last(parent,target.parent._children[i]);
            }
        }
    }

    void FindChildAddGuide_Last(GComponent parent, GObject target) {
        GComponent g = target.asCom;
        // Only components that carry baseUserData or data are parsed, and those that end up with
        // params are linked to parent.
        if (!string.IsNullOrEmpty(g.baseUserData) || target.data!=null) {
            ParseData(g);
            if (target.guideParam != null && target.guideParam.Count>0) {
                AddGuideChild(parent, g);
            }
        }
    }

    /// <summary>
    /// A positive gid limits start-up to that one group; 0 tries each param's group in order.
    /// </summary>
    public void InitGuide(GComponent gcom, BaseView view, int gid = 0)
    {
        // Parsing and child collection run only while the component's guideParam list is still
        // empty.
        if (!string.IsNullOrEmpty(gcom.baseUserData))
        {
            if (gcom.guideParam == null || gcom.guideParam.Count == 0)
            {
                ParseData(gcom);
                if (gcom.guideParam != null && gcom.guideParam.Count > 0) {
                    FindChildAddGuide(gcom,gcom);
                }
            }
        }
        // Components without baseUserData stop here, even when they have data.
        if (string.IsNullOrEmpty(gcom.baseUserData) || gcom.guideParam == null || gcom.guideParam.Count == 0) return;
        BaseView v = PresenterMgr.Instance.GetView("guide");
        if (v != null)
        {
            // A guide view that is already open or opening is not interrupted.
            if ((v.State == ViewState.Open || v.State == ViewState.Openning)) return;
        }
        
        
        bool allgroup = true;
        // If every referenced group is finished there is nothing to start, and FGUIComp is left
        // unchanged.
        for (int i = 0; i < gcom.guideParam.Count; i++)
        {
            if (!CheckGroupFinish(gcom.guideParam[i].groupId))
            {
                allgroup = false;
                break;
            }
        }

        if (allgroup) return;
        FGUIComp = gcom;
        // For a view named "fight", FGUIComp is recorded but no guide is started here.
        if (view.Name.Equals("fight")) return;
        for (int i = 0; i < FGUIComp.guideParam.Count; i++)
        {
            if ((gid > 0 && FGUIComp.guideParam[i].groupId != gid))
                continue;
            // Stops at the first group that starts, so each call starts at most one guide.
            if (StartGuide(FGUIComp.guideParam[i].groupId))
            {
                break;
            }
        }
    }
    #region 解析指引
    /// <summary>
    /// 开始执行引导
    /// </summary>
    public bool StartGuide(int gid)
    {
        int id = 0;
       
        // Returns false when the group is finished or the map was never built.
        if (allGroupGuide == null || !allGroupGuide.TryGetValue(gid, out id))
        {
            return false;
        }
        groupId = gid;
        if (!Data.Guides.TryGetValue(id, out curGuide))
        {
            return false;
        }
        // Conditions have to be rebuilt for the new curGuide before they are checked.
        CreateAllCondition();
        if (CheckAllCondition())
        {
            // Progress is sent before the action runs: the group is reported with the value 1, and
            // the entry id is reported as done.
            GP.GetModel<GuideModel>().C2S_GuideFinishGroup(gid, 1);
            GP.GetModel<GuideModel>().C2S_GuideFinishId(curGuide.id);
            CallExec();
            RigistButtonClick();
            return true;
        }

        return false;
    }

    public void NextGuide()
    {
        // Each call first reports the current entry as done. With no next_id it closes the guide
        // and reports the group with the value 3; otherwise it moves on.
        if (curGuide == null) return;
        
        //告知统计当前引导进度
        TGInterface.Instance.GuideStep(curGuide.id);
        
        GP.GetModel<GuideModel>().C2S_GuideFinishId(curGuide.id);
        if (curGuide.next_id == null || curGuide.next_id.Length == 0)
        {
            gp.CloseView("guide");
            GP.GetModel<GuideModel>().C2S_GuideFinishGroup(curGuide.group_id, 3);
            return;
        }

        config_guide cg = curGuide;
        if (cg.next_id != null && cg.next_id.Length > 0)
        {
            // Every next_id found in config is applied in turn, so with several ids curGuide ends
            // as the last one found. Ids absent from config are skipped.
            for (int i = 0; i < cg.next_id.Length; i++)
            {
                config_guide next;
                if (Data.Guides.TryGetValue(cg.next_id[i], out next))
                {
                    curGuide = next;
                    CreateAllCondition();
                    if (CheckAllCondition())
                    {
                        CallExec();
                        RigistButtonClick();
                    }
                    else
                    {
                        // When the next entry's conditions fail, the guide view is closed instead
                        // of focusing.
                        gp.CloseView("guide");
                    }
                }
            }
        }
    }

    void RigistButtonClick()
    {

        // Nothing is focused without both a current entry and a component.
        if (curGuide == null || FGUIComp == null) return;

        GuideView gv = GP.GetView("guide") as GuideView;
        bool found = false;
        if (FGUIComp._guideChildren != null && FGUIComp._guideChildren.Count > 0)
        {
            GuideParam gp = null;
            for (int j = 0; j < FGUIComp._guideChildren.Count; j++)
            {
                // Looks through the collected children for the first param whose guideId equals
                // curGuide.id.
                for (int k = 0; k < FGUIComp._guideChildren[j].guideParam.Count; k++) {
                    gp = FGUIComp._guideChildren[j].guideParam[k];
                    if (gp.guideId == curGuide.id) {
                        // A non-negative listIndex means the target is a list item; for example,
                        // listIndex 2 focuses the third child of the GList. The search moves on if
                        // the holder is not a GList or GetChildAt returns null.
                        if (gp.listIndex >= 0) {
                            GList list = FGUIComp._guideChildren[j].asList;
                            if (list == null) continue;
                            GObject child = list.GetChildAt(gp.listIndex);
                            if (child == null) continue;
                            gv.FocusOnTarget(child, gp);
                        } else {
                            gv.FocusOnTarget(FGUIComp._guideChildren[j], gp);
                        }
                        found = true;
                        break;
                    }
                }
                // found ends both loops after the first focus.
                if (found) break;
            }
        }
    }

    private void CreateAllCondition()
    {
        if (curGuide == null) return;
        if (allCodition == null)
        {
            allCodition = new List<ICondition>();
        }
        // Clearing first keeps conditions from an earlier entry from carrying over.
        allCodition.Clear();
        if (curGuide.coditions == null) return;
        for (int i = 0; i < curGuide.coditions.Length; i++)
        {
            if (!string.IsNullOrEmpty(curGuide.coditions[i]))
            {
                // Each condition string is a type name resolved by reflection. Names that do not
                // resolve, or types that are not ICondition, are dropped, and the matching
                // parameter is taken from cods_param at the same index i.
                Type t = Type.GetType(curGuide.coditions[i]);
                if (t != null)
                {

                    ICondition con = Activator.CreateInstance(t) as ICondition;
                    if (con != null)
                    {
                        allCodition.Add(con);
                        con.init(null, curGuide.cods_param[i]);
                    }
                }
            }
        }
    }

    private bool CheckAllCondition()
    {
        // An empty list passes, so an entry with no conditions always runs.
        for (int i = 0; i < allCodition.Count; i++)
        {
            if (!allCodition[i].check())
            {
                return false;
            }
        }

        return true;
    }

    private void CallExec()
    {
        if (curGuide == null) return;
        if (string.IsNullOrEmpty(curGuide.exce))
        {
            return;
        }

        // exce names an IExec type that is created by reflection and run at once with exce_param.
        // An empty or unresolvable name does nothing.
        Type t = Type.GetType(curGuide.exce);
        if (t == null) return;

        IExec exe = Activator.CreateInstance(t) as IExec;
        if (exe == null) return;
        exe.init(null, curGuide.exce_param);
        exe.exec();
    }
    #endregion
}
