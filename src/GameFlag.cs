/*
 * Map actor that shows a flag model, loaded asynchronously under its own transform. The parented
 * Init places the flag at the parent's origin with neutral rotation and scale. Destroy only plays
 * the fail animation, and only once the model has finished loading.
 */
using UnityEngine;

public class GameFlag : GameActor
{
    public int ID;
    GameObject model = null;
    Animator anim;

    public override void Init(table_game_actor data)
    {
        base.Init(data);
        ResMgr.Instance.LoadGameObject("Item_flag_002_pb", (obj) =>
        {
            model = obj;
            model.transform.localPosition = Vector3.zero;
            anim = model.transform.GetChild(0).GetComponent<Animator>();
        }, transform);
    }

    public void Init(table_game_flag data, Transform parent)
    {
        Init(data);
        this.transform.parent = parent;
        transform.transform.localPosition = Vector3.zero;

        transform.localEulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;
    }

    public void InitId(int id)
    {
        ID = id;
    }

    public void Destroy()
    {
        if (anim)
        {
            anim.Play("fail");
        }
    }

    public override void OnDestroy()
    {
        model = null;
        anim = null;
        base.OnDestroy();
    }
}
