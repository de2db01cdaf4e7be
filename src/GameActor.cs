/*
 * Abstract base class for map actors built around a Unity GameObject. Init links the actor to its
 * table row and takes that row's GameObject. Init must run first, because transform, position and
 * rotation read through gameObject. OnDestroy removes the actor from its map and destroys the
 * GameObject.
 */
using UnityEngine;

public abstract class GameActor : ObjectBase {
	#region 属性
	public GameStage stage;
	public GameMap map;
	public GameObject gameObject;
	public ActorType aType;
	public Transform transform
	{
        get { return gameObject.transform; }
	}
	public Vector3 position
	{
        get
        {
            return transform.position;
        }
        protected set
        {
            transform.position = value;
        }
	}

	public Quaternion rotation
	{
        get
        {
            return transform.rotation;
        }
		set
        {
            transform.rotation = value;
        }
	}
    // 玩家id
    public int pid {get; set;}
    public string pName {get; set;}
	#endregion


	/// <summary>
	/// Uses an identity rotation.
	/// </summary>
	public void TeleportTo(Vector3 targetPos)
	{
		TeleportTo(targetPos,Quaternion.identity);
	}
	public virtual void TeleportTo(Vector3 targetPos, Quaternion rotation)
	{
		position = targetPos;
		this.rotation = rotation;
	}

	public virtual void UpdateLogic(float deltaTime)
	{

	}

	public virtual void FixedUpdateLogic(float deltaTime)
	{
	}

	public override void OnDestroy()
	{
        base.OnDestroy();
		// Both references are nulled, so a second OnDestroy neither removes nor destroys again.
		if (map != null) {
            map.RemoveActor(this);
            map = null;
		}

		if(gameObject != null)
		{
            Object.Destroy(gameObject);
            gameObject = null;
		}
	}

	public virtual void Init(table_game_actor data)
	{
		data.actor = this;
		gameObject = data.gameObject;
	}

	public Transform FindMountPoint(string name)
	{
		return FindMountPoint(transform, name);
	}
	/// <summary>
	/// Depth-first, pre-order search that includes parent itself. Returns the first transform whose
	/// name matches, or null.
	/// </summary>
	private Transform FindMountPoint(Transform parent, string name)
	{
		if (parent.gameObject.name == name)
		{
			return parent;
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = FindMountPoint(parent.GetChild(i), name);
			if (child != null)
			{
				return child;
			}
		}
		return null;
	}
	public virtual void ChangeLayer(int layer)
	{
		GameUtil.changeGOLayer(gameObject, layer);
	}
}
