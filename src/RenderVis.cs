using UnityEngine;

// helper script to observe renderer visibility
public class RenderVis : MonoBehaviour {
	bool mIsVisible;
	public bool IsVisible { get { return mIsVisible; } }
	void Start () {}
	void Update () {
	}

	/// <summary>
	/// Unity calls these only for this GameObject's renderers; false until first shown.
	/// </summary>
	void OnBecameVisible () {mIsVisible = true;}
	void OnBecameInvisible () {mIsVisible = false;}
}
