/*
 * Static helpers for the game: whole-angle sine and cosine lookups, recursive walks over the scene
 * hierarchy, object copying by reflection or by a binary round trip, flattening of jagged int
 * arrays into int lists and back, screen and camera captures to JPG, number, time and colour
 * formatting, and decoding of numeric config ids into type and subtype enums. arr2List/list2Arr
 * and arr3ToList/listToArr3 share one list layout, so both ends of a round trip must use the
 * matching pair. ReuseDestroyObj and CloneReuseObject form a child-recycling scheme under one
 * parent, linked by the child name "destroy". Static fields hold the tables, reflection flags and
 * one shared wrapper pool; the methods keep no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.EventSystems;

public class GameUtil {

	static LayerMask mask = (LayerMask)(1 << 30);

	/// <summary>
	/// One entry per whole angle index from 0 to 359, rounded to two decimals, so a lookup costs an
	/// array read but carries up to about 0.005 of rounding error.
	/// </summary>
	static float[] _sinValue = new float[360] {0f, 0.02f, 0.03f, 0.05f, 0.07f, 0.09f, 0.1f, 0.12f, 0.14f, 0.16f,
		0.17f, 0.19f, 0.21f, 0.22f, 0.24f, 0.26f, 0.28f, 0.29f, 0.31f, 0.33f, 0.34f, 0.36f, 0.37f, 0.39f, 0.41f, 0.42f,
		0.44f, 0.45f, 0.47f, 0.48f, 0.5f, 0.52f, 0.53f, 0.54f, 0.56f, 0.57f, 0.59f, 0.6f, 0.62f, 0.63f, 0.64f, 0.66f,
		0.67f, 0.68f, 0.69f, 0.71f, 0.72f, 0.73f, 0.74f, 0.75f, 0.77f, 0.78f, 0.79f, 0.8f, 0.81f, 0.82f, 0.83f, 0.84f,
		0.85f, 0.86f, 0.87f, 0.87f, 0.88f, 0.89f, 0.9f, 0.91f, 0.91f, 0.92f, 0.93f, 0.93f, 0.94f, 0.95f, 0.95f, 0.96f,
		0.96f, 0.97f, 0.97f, 0.97f, 0.98f, 0.98f, 0.98f, 0.99f, 0.99f, 0.99f, 0.99f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f,
		1f, 1f, 0.99f, 0.99f, 0.99f, 0.99f, 0.98f, 0.98f, 0.98f, 0.97f, 0.97f, 0.97f, 0.96f, 0.96f, 0.95f, 0.95f, 0.94f,
		0.93f, 0.93f, 0.92f, 0.91f, 0.91f, 0.9f, 0.89f, 0.88f, 0.87f, 0.87f, 0.86f, 0.85f, 0.84f, 0.83f, 0.82f, 0.81f,
		0.8f, 0.79f, 0.78f, 0.77f, 0.75f, 0.74f, 0.73f, 0.72f, 0.71f, 0.69f, 0.68f, 0.67f, 0.66f, 0.64f, 0.63f, 0.62f,
		0.6f, 0.59f, 0.57f, 0.56f, 0.54f, 0.53f, 0.52f, 0.5f, 0.48f, 0.47f, 0.45f, 0.44f, 0.42f, 0.41f, 0.39f, 0.37f,
		0.36f, 0.34f, 0.33f, 0.31f, 0.29f, 0.28f, 0.26f, 0.24f, 0.22f, 0.21f, 0.19f, 0.17f, 0.16f, 0.14f, 0.12f, 0.1f,
		0.09f, 0.07f, 0.05f, 0.03f, 0.02f, 0f, -0.02f, -0.03f, -0.05f, -0.07f, -0.09f, -0.1f, -0.12f, -0.14f, -0.16f,
		-0.17f, -0.19f, -0.21f, -0.22f, -0.24f, -0.26f, -0.28f, -0.29f, -0.31f, -0.33f, -0.34f, -0.36f, -0.37f, -0.39f,
		-0.41f, -0.42f, -0.44f, -0.45f, -0.47f, -0.48f, -0.5f, -0.52f, -0.53f, -0.54f, -0.56f, -0.57f, -0.59f, -0.6f,
		-0.62f, -0.63f, -0.64f, -0.66f, -0.67f, -0.68f, -0.69f, -0.71f, -0.72f, -0.73f, -0.74f, -0.75f, -0.77f, -0.78f,
		-0.79f, -0.8f, -0.81f, -0.82f, -0.83f, -0.84f, -0.85f, -0.86f, -0.87f, -0.87f, -0.88f, -0.89f, -0.9f, -0.91f,
		-0.91f, -0.92f, -0.93f, -0.93f, -0.94f, -0.95f, -0.95f, -0.96f, -0.96f, -0.97f, -0.97f, -0.97f, -0.98f, -0.98f,
		-0.98f, -0.99f, -0.99f, -0.99f, -0.99f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -0.99f, -0.99f,
		-0.99f, -0.99f, -0.98f, -0.98f, -0.98f, -0.97f, -0.97f, -0.97f, -0.96f, -0.96f, -0.95f, -0.95f, -0.94f, -0.93f,
		-0.93f, -0.92f, -0.91f, -0.91f, -0.9f, -0.89f, -0.88f, -0.87f, -0.87f, -0.86f, -0.85f, -0.84f, -0.83f, -0.82f,
		-0.81f, -0.8f, -0.79f, -0.78f, -0.77f, -0.75f, -0.74f, -0.73f, -0.72f, -0.71f, -0.69f, -0.68f, -0.67f, -0.66f,
		-0.64f, -0.63f, -0.62f, -0.6f, -0.59f, -0.57f, -0.56f, -0.54f, -0.53f, -0.52f, -0.5f, -0.48f, -0.47f, -0.45f,
		-0.44f, -0.42f, -0.41f, -0.39f, -0.37f, -0.36f, -0.34f, -0.33f, -0.31f, -0.29f, -0.28f, -0.26f, -0.24f, -0.22f,
		-0.21f, -0.19f, -0.17f, -0.16f, -0.14f, -0.12f, -0.1f, -0.09f, -0.07f, -0.05f, -0.03f, -0.02f
	};
	/// <summary>
	/// Same layout as the sine table: 360 entries, one per whole angle index, two decimals.
	/// </summary>
	static float[] _cosValue = new float[360] {1f, 1f, 1f, 1f, 1f, 1f, 0.99f, 0.99f, 0.99f, 0.99f, 0.98f, 0.98f, 0.98f,
		0.97f, 0.97f, 0.97f, 0.96f, 0.96f, 0.95f, 0.95f, 0.94f, 0.93f, 0.93f, 0.92f, 0.91f, 0.91f, 0.9f, 0.89f, 0.88f,
		0.87f, 0.87f, 0.86f, 0.85f, 0.84f, 0.83f, 0.82f, 0.81f, 0.8f, 0.79f, 0.78f, 0.77f, 0.75f, 0.74f, 0.73f, 0.72f,
		0.71f, 0.69f, 0.68f, 0.67f, 0.66f, 0.64f, 0.63f, 0.62f, 0.6f, 0.59f, 0.57f, 0.56f, 0.54f, 0.53f, 0.52f, 0.5f,
		0.48f, 0.47f, 0.45f, 0.44f, 0.42f, 0.41f, 0.39f, 0.37f, 0.36f, 0.34f, 0.33f, 0.31f, 0.29f, 0.28f, 0.26f, 0.24f,
		0.22f, 0.21f, 0.19f, 0.17f, 0.16f, 0.14f, 0.12f, 0.1f, 0.09f, 0.07f, 0.05f, 0.03f, 0.02f, 0f, -0.02f, -0.03f,
		-0.05f, -0.07f, -0.09f, -0.1f, -0.12f, -0.14f, -0.16f, -0.17f, -0.19f, -0.21f, -0.22f, -0.24f, -0.26f, -0.28f,
		-0.29f, -0.31f, -0.33f, -0.34f, -0.36f, -0.37f, -0.39f, -0.41f, -0.42f, -0.44f, -0.45f, -0.47f, -0.48f, -0.5f,
		-0.52f, -0.53f, -0.54f, -0.56f, -0.57f, -0.59f, -0.6f, -0.62f, -0.63f, -0.64f, -0.66f, -0.67f, -0.68f, -0.69f,
		-0.71f, -0.72f, -0.73f, -0.74f, -0.75f, -0.77f, -0.78f, -0.79f, -0.8f, -0.81f, -0.82f, -0.83f, -0.84f, -0.85f,
		-0.86f, -0.87f, -0.87f, -0.88f, -0.89f, -0.9f, -0.91f, -0.91f, -0.92f, -0.93f, -0.93f, -0.94f, -0.95f, -0.95f,
		-0.96f, -0.96f, -0.97f, -0.97f, -0.97f, -0.98f, -0.98f, -0.98f, -0.99f, -0.99f, -0.99f, -0.99f, -1f, -1f, -1f,
		-1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f, -0.99f, -0.99f, -0.99f, -0.99f, -0.98f, -0.98f, -0.98f, -0.97f, -0.97f,
		-0.97f, -0.96f, -0.96f, -0.95f, -0.95f, -0.94f, -0.93f, -0.93f, -0.92f, -0.91f, -0.91f, -0.9f, -0.89f, -0.88f,
		-0.87f, -0.87f, -0.86f, -0.85f, -0.84f, -0.83f, -0.82f, -0.81f, -0.8f, -0.79f, -0.78f, -0.77f, -0.75f, -0.74f,
		-0.73f, -0.72f, -0.71f, -0.69f, -0.68f, -0.67f, -0.66f, -0.64f, -0.63f, -0.62f, -0.6f, -0.59f, -0.57f, -0.56f,
		-0.54f, -0.53f, -0.52f, -0.5f, -0.48f, -0.47f, -0.45f, -0.44f, -0.42f, -0.41f, -0.39f, -0.37f, -0.36f, -0.34f,
		-0.33f, -0.31f, -0.29f, -0.28f, -0.26f, -0.24f, -0.22f, -0.21f, -0.19f, -0.17f, -0.16f, -0.14f, -0.12f, -0.1f,
		-0.09f, -0.07f, -0.05f, -0.03f, -0.02f, 0f, 0.02f, 0.03f, 0.05f, 0.07f, 0.09f, 0.1f, 0.12f, 0.14f, 0.16f, 0.17f,
		0.19f, 0.21f, 0.22f, 0.24f, 0.26f, 0.28f, 0.29f, 0.31f, 0.33f, 0.34f, 0.36f, 0.37f, 0.39f, 0.41f, 0.42f, 0.44f,
		0.45f, 0.47f, 0.48f, 0.5f, 0.52f, 0.53f, 0.54f, 0.56f, 0.57f, 0.59f, 0.6f, 0.62f, 0.63f, 0.64f, 0.66f, 0.67f,
		0.68f, 0.69f, 0.71f, 0.72f, 0.73f, 0.74f, 0.75f, 0.77f, 0.78f, 0.79f, 0.8f, 0.81f, 0.82f, 0.83f, 0.84f, 0.85f,
		0.86f, 0.87f, 0.87f, 0.88f, 0.89f, 0.9f, 0.91f, 0.91f, 0.92f, 0.93f, 0.93f, 0.94f, 0.95f, 0.95f, 0.96f, 0.96f,
		0.97f, 0.97f, 0.97f, 0.98f, 0.98f, 0.98f, 0.99f, 0.99f, 0.99f, 0.99f, 1f, 1f, 1f, 1f, 1f
	};

	/// <summary>
	/// No wrapping or range check: the angle must already be in 0..359, otherwise the array access
	/// throws IndexOutOfRangeException, so callers must normalise negative or large angles first.
	/// </summary>
	public static float sin(int angle){
		return _sinValue[angle];
	}

	public static float cos(int angle){
		return _cosValue[angle];
	}

	/// <summary>
	/// Sets the layer on the object and then on every descendant, depth first.
	/// </summary>
	public static void changeGOLayer(GameObject o, int layer)
	{
		// Also stops the descent: if this object already has the layer, its children are not
		// visited, even when some of them are on a different layer.
		if (o.layer == layer)
			return;

		o.layer = layer;

		Transform trans = o.transform;
		for (int i = trans.childCount - 1; i >= 0; i--)
		{
			changeGOLayer(trans.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// Used to look members up by name on the new instance; Static and FlattenHierarchy let the
	/// lookup also find static and inherited public members.
	/// </summary>
	static BindingFlags bind = BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
	/// <summary>
	/// Builds a new T and copies every public property that has a setter and every public field
	/// from the source by reflection; a null source yields a default-constructed T rather than
	/// null.
	/// </summary>
	public static T DeepClone<T>(T obj) where T : new() {
		if (obj == null) {
			return new T();
		}
		T retObj = new T();
		Type type = obj.GetType();
		PropertyInfo[] pis = type.GetProperties();
		foreach (PropertyInfo pi in pis) {
			PropertyInfo info = retObj.GetType().GetProperty(pi.Name, bind);
			// Read-only properties are skipped, so values held only behind getters are not carried
			// over.
			if (info.CanWrite) {
				info.SetValue(retObj, pi.GetValue(obj, null), null);   
			}
		}
		FieldInfo[] fis = type.GetFields();
		foreach (FieldInfo fi in fis) {
			retObj.GetType().GetField(fi.Name, bind).SetValue(retObj, fi.GetValue(obj));
		}
		return retObj;
	}
	
	/// <summary>
	/// Clones by serialising the source into a memory stream with BinaryFormatter and reading it
	/// back, so the source's type and everything it references must be serialisable.
	/// </summary>
	public static object DeepCloneIO(object source){
		if(source == null){
			return null;
		}
		object Tdest = null;
		using (MemoryStream ms = new MemoryStream())
		{
			try{ 
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(ms,source);
				// The stream must be rewound after writing, otherwise Deserialize would start
				// reading at the end of the data.
				ms.Position=0;
				Tdest = (object)formatter.Deserialize(ms);
			}
			catch(Exception e){
				
			}
		}
		// Stays null when serialisation or deserialisation throws, because the exception is caught
		// and ignored; callers must handle a null result.
		return Tdest;
	}

	/// <summary>
	/// Formats a positive integer with commas between groups of three digits; zero and negatives
	/// give "0".
	/// </summary>
	public static string NumToString(int num){
		if(num <= 0){
			return "0";
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		Stack<int> stack = new Stack<int>();
		// Splits into base-1000 groups from the low end; the stack reverses them. Example: 1234567
		// pushes 567, 234, 1.
		while(num != 0)
		{
			int ret = num % 1000;
			stack.Push(ret);
			num /= 1000;
		}
		// The leading group is written without padding, the rest with D3, so 1005 becomes "1,005"
		// and 1234567 becomes "1,234,567".
		sb.Append(stack.Pop());
		while(stack.Count > 0)
		{
			sb.Append(',');
			sb.AppendFormat("{0:D3}", stack.Pop());
		}
		return sb.ToString();
	}

	/// <summary>
	/// Bit index is 1-based: index 1 tests the lowest bit. Example: value 5 (binary 101) gives true
	/// for 1 and 3, false for 2.
	/// </summary>
	public static bool isBit(int value,int index) {
		return (((value >> (index-1)) & 1) == 1);
	}

	/// <summary>
	/// Layout: outer count, then for each inner array its length followed by its items. Example:
	/// {{7,8},{9}} gives [2,2,7,8,1,9]. A null or empty input returns null, not an empty list.
	/// </summary>
	public static List<int> arr2List(int[][] value) {
		List<int> list = null;
		if(value!= null && value.Length!= 0) {
			list = new List<int>();
			list.Add(value.Length);
			for(int j = 0 ; j < value.Length ;j++) {
				list.Add(value[j].Length);
				for(int k = 0 ;k < value[j].Length; k++) {
					list.Add(value[j][k]);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Rebuilds the jagged array from the arr2List layout, reading list[0] as the outer count and
	/// then length-prefixed rows until the list ends.
	/// </summary>
	public static int[][] list2Arr(ref List<int> value) {
		int[][] array = null;
		if(value!= null && value.Count > 0) {
			array = new int [value[0]][];
			int idx = 0;
			int[] insert;
			int length;
			// The index advances inside the body (past the length, then past each item), which is
			// why the for header has no increment.
			for (int i = 1; i < value.Count;) {
				length = value[i];
				insert = new int[length];
				array[idx] = insert;
				i++;
				for(int j = 0 ; j < length ; j ++) {
					insert[j] = value[i];
					i++;
				}
				idx++;
			}
		}
		// Clears the caller's variable through ref on every path, including when the input was
		// null or empty and null is returned.
		value = null;
		return array;
	}

	/// <summary>
	/// Appends to a shared list instead of creating one, and writes a 0 count for a null or empty
	/// input so listToArr3 can still rebuild an empty slot at that position.
	/// </summary>
	static List<int> arr2List(int[][] value,List<int> list) {
		if(value == null || value.Length == 0) {
			list.Add(0);
		}
		else {
			list.Add(value.Length);
			for(int j = 0 ; j < value.Length ;j++) {
				list.Add(value[j].Length);
				for(int k = 0 ;k < value[j].Length; k++) {
					list.Add(value[j][k]);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Layout: outer count, then each 2D block in the arr2List layout. Example: {{{5}},{}} gives
	/// [2,1,1,5,0]. A null or empty input returns null.
	/// </summary>
	public static List<int> arr3ToList(int [][][] arr) {
		List<int> list = null;
		if(arr !=null && arr.Length != 0) {
			list = new List<int>();
			list.Add(arr.Length);
			for(int i = 0 ; i <arr.Length;i++) {
				arr2List(arr[i],list);
			}
		}
		return list;
	}

	/// <summary>
	/// Expects a non-null list in arr3ToList's layout; j walks the list as a single cursor. Tracing
	/// [2,1,1,5,0]: two outer slots, slot 0 has one row of length 1 holding 5, slot 1 reads count 0
	/// and gets an empty array.
	/// </summary>
	public static int[][][] listToArr3(List<int> list) {
		int[][][] arry;
		arry = new int[list[0]][][];
		int j = 1;
		for(int i = 0 ; i < arry.Length ;i++) {
			arry[i] = new int[list[j]][];
			j++;
			for(int a = 0 ; a <  arry[i].Length;a++) {
				arry[i][a] = new int[list[j]];
				j++;
				for(int b = 0; b<arry[i][a].Length; b++) {
					arry[i][a][b] = list[j];
					j++;
				}
			}
		}
		return arry;
	}



	/// <summary>
	/// Depth-first search in child order: a match anywhere under an earlier child wins over a later
	/// sibling with the same name. Returns null when nothing matches.
	/// </summary>
	public static Transform findChild(Transform trans, string name) {
		int childCount = trans.childCount;
		Transform childTrans;
		
		for (int i = 0; i < childCount; i++)
		{
			childTrans = trans.GetChild(i);
			
			if (childTrans.name == name){
				return childTrans;
			}
			else{
				if(childTrans.childCount > 0){
					childTrans = findChild(childTrans, name);//递归
					if (childTrans != null){
						return childTrans;
					}
				}
			}
		}
		return null;
	}

	// 截屏  
	public static void CaptureScreenshot(Rect rect, string filePath)
	{  
		// 创建Texture2D以便读取  
		Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);  
		// ReadPixels copies from the currently active render target into the texture at (0,0);
		// Apply is needed to upload the changed pixels before encoding or use.
		tex.ReadPixels(rect, 0, 0);  
		tex.Apply();  
		
		// 转换成jpg图片  
		byte[] bytes = tex.EncodeToJPG();  
		// 写入文件  
		File.WriteAllBytes(filePath, bytes);  
	}  

	/// <summary>
	/// Reuses a texture supplied by the caller, which must be at least as large as the rect.
	/// </summary>
	public static void CaptureScreenshot(Rect rect,Texture2D tex)
	{  
		tex.ReadPixels(rect, 0, 0);  
		tex.Apply();  
	}

	public static void CaptureCamera(Camera camera,Vector2 size,Rect rect,string filePath) {
		// 创建RenderTexture以便读取
		RenderTexture rt = new RenderTexture((int)size.x, (int)size.y, 0);
		// Pointing the camera at the render texture and setting it active is what makes the
		// following ReadPixels read the camera's image instead of the screen; the rect must lie
		// inside size.
		camera.targetTexture = rt;
		camera.Render();
		RenderTexture.active = rt;
		Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
		tex.ReadPixels(rect, 0, 0);  
		tex.Apply();
		//关闭相机targetTexture
		camera.targetTexture = null;
		RenderTexture.active = null; // 渲染完毕后关闭
		GameObject.Destroy(rt); // 销毁RenderTexture

		// 转换成jpg图片  
		byte[] bytes = tex.EncodeToJPG();  
		// 写入文件  
		File.WriteAllBytes(filePath, bytes);  
	}

	/// <summary>
	/// Ignores height (y). Example: (0,5,0) and (3,-2,4) give 9 + 16 = 25; MagnitudeInXZ then gives
	/// 5.
	/// </summary>
	public static float SqrMagnitudeInXZ(Vector3 pos1,Vector3 pos2) {
		float z = pos1.z - pos2.z;
		float x = pos1.x - pos2.x;
		return x * x + z * z;
	}

	public static float MagnitudeInXZ(Vector3 pos1,Vector3 pos2) {
		return Mathf.Sqrt(SqrMagnitudeInXZ(pos1,pos2));
	}

	public static string GetColorByRand(int present){
		return "ffffff";
	}
	//品质颜色
	public static string GetColorByQuality(int quality){
		if(quality == 1) {
			return "e5e4e4";
		}else if(quality == 2){
			return "70dcff";
		}if(quality == 3) {
			return "ea74ff";
		}else if(quality == 4){
			return "fff048";
		}else if(quality == 5){
			return "ffdb4c";
		}
		return "ffffff";
	}
	/// <summary>
	/// Returns a format string for string.Format; only qualities 2, 3 and 4 are wrapped in a colour
	/// tag. Example: quality 3 with "Sword" formats as "[color=#ea74ff]Sword[/color]", while 1 and
	/// 5 stay plain.
	/// </summary>
	public static string GetQualityColorFormat(int quality){
		string str  ="{0}";
		
		switch(quality){
		case 2:
			str = "[color=#70dcff]{0}[/color]";
			break;
		case 3:
			str = "[color=#ea74ff]{0}[/color]";
			break;
		case 4:
			str = "[color=#fff048]{0}[/color]";
			break;
		}
		return str;
	}

	/// <summary>  
	/// 获取当前时间戳  
	/// </summary>  
	/// <returns></returns>  
	public static string GetTimeStamp() {
		// Whole seconds since the Unix epoch measured in UTC, returned as text.
		return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970,1,1,0,0,0,0)).TotalSeconds).ToString();
	}

	public static int GetTimeStamp(DateTime dt) {
		// Measures from the epoch converted to the current time zone, so dt is expected in local
		// time; the result is truncated to int seconds.
		int ts = (int)(dt - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1))).TotalSeconds;
		return ts;
	}

	public static void TimeStampToDateTime(int time,ref DateTime dateTime) {
		// Inverse of GetTimeStamp(DateTime): the result is local time, written into the caller's
		// variable.
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
		dateTime = startTime.AddSeconds(time);
	}

	public static DateTime TimeStampToDateTime(int time) {
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
		return startTime.AddSeconds(time);
	}

	/// <summary>
	/// 秒数转换成时分秒
	/// </summary>
	/// <param name="_hs">是否转换成最近分钟数</param>
	/// <returns></returns>
	public static string[] SecondToTime(int second,bool _hs = false){
		string[] time = new string[3];
		int _h = second / 3600;
		int _m = (second - _h*3600)/60;
		int _s = second - _h*3600 - _m*60;
		if(_hs == true){
			if(_s > 0){
				_m ++;
			}
			// Carries a rounded-up minute into the hour. Example with _hs: 3599 gives 59 min 59 s,
			// the minute becomes 60, and the result is ["01","00","59"].
			if(_m >= 60){
				_m = 0;
				_h ++;
			}
		}
		time[0] = string.Format("{0:D2}",_h);
		time[1] = string.Format("{0:D2}",_m);
		time[2] = string.Format("{0:D2}",_s);
		return time;
	}
    /// <summary>
    /// 重置界面
    /// </summary>
    /// <param name="parent"></param>
    public static void ReuseDestroyObj(Transform parent, bool _rename = true)
    {
        int count = parent.childCount;
        GameObject child;
        for (int i = 0; i < count; i++)
        {
            child = parent.GetChild(i).gameObject;
            if (_rename == true)
            {
                child.name = "destroy";
            }
            child.SetActive(false);
        }
    }
    /// <summary>
    /// 重置物体
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="_indexLast">放到最后面</param>
    /// <param name="_rename">修改成可复用名称</param>
	public static void ReuseDestroyObj(GameObject obj, bool _indexLast = false, bool _rename = true) {
        if (obj == null)
		{
			return;
		}
        if (_rename == true)
        {
            obj.name = "destroy";
        }
        if (_indexLast == true)
        {
            obj.transform.SetAsLastSibling();
        }
		obj.SetActive(false);
	}

	/// <summary>
	/// Lookup order: child with the given name, then a recycled child named "destroy", then the
	/// first child. An active named child is returned as it is, not copied. The result is renamed
	/// to name when one is given, and activated.
	/// </summary>
	public static GameObject CloneReuseObject(Transform parent,string name,GameObject cloneObj = null)
    {
        Transform _trans = null;
        if (name != null)
        {
            _trans = parent.Find(name);
        }
        if (_trans == null)
		{
			_trans = parent.Find("destroy");
            if (_trans == null)
            {
                // Fallback with no recycled child: an inactive first child is reused directly; an
                // active one serves as the template for a new copy. GetChild(0) throws when the
                // parent has no children.
                _trans = parent.GetChild(0);
                if (_trans != null)
                {
                    if (_trans.gameObject.activeSelf == true)
                    {
                        Transform cloneTrans = null;
                        if (cloneObj == null)
                        {
                            cloneTrans = GameObject.Instantiate(_trans.gameObject).transform;
                        }
                        else
                        {
                            cloneTrans = GameObject.Instantiate(cloneObj).transform;
                        }
                        // The copy is parented next to the template and then given its position
                        // and rotation, with local scale reset to one, so cloneObj keeps none of
                        // its own placement.
                        cloneTrans.SetParent(_trans.parent);
                        cloneTrans.localScale = Vector3.one;
                        cloneTrans.position = _trans.position;
                        cloneTrans.rotation = _trans.rotation;
                        _trans = cloneTrans;
                    }
                }
                else
                {
                    _trans = null;
                }
            }
        }
        if (_trans != null)
		{
			if(name != null) {
				_trans.name = name;
			}
			_trans.gameObject.SetActive(true);
		}
        return _trans.gameObject;
	}

	/// <summary>
	/// Raycasts through every EventSystem raycaster at the mouse position; any hit counts, so it
	/// needs EventSystem.current to be set.
	/// </summary>
	public static bool IsPointerOverUIObject() {  
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);  
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);  
		List<RaycastResult> results = new List<RaycastResult>();  
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;  
	}

	/// <summary>  
	/// 获取字符串长度  
	/// </summary>  
	/// <returns>The length.</returns>  
	/// <param name="Text">Text.</param>  
	public static int TextLength(string Text)  
	{  
		int length = 0;  // length 是文字长度
		for (int i = 0; i < Text.Length; i++)  
		{  
			if (System.Text.Encoding.Default.GetBytes(Text.Substring(i, 1)).Length > 1)  //判断是否为汉字
			{  
				length += 2;  
			}  
			else  
			{  
				length++;  
			}  
		}   
		return length;  
	}  

	/// <summary>
	/// Maps a world point to the screen with worldCamera, then into local coordinates of rect
	/// through uiCamera; both default to UIManager.Instance's UI camera and root.
	/// </summary>
	public static Vector2 World2UI(Camera worldCamera,Vector3 worldPos,RectTransform rect = null,Camera uiCamera = null) {
		Vector2 screenPos = worldCamera.WorldToScreenPoint(worldPos);
		Vector2 pos = new Vector2();
		if(uiCamera == null) {
			uiCamera = UIManager.Instance.uiCamera;
		}
		if(rect == null) {
			rect = UIManager.Instance.UIRoot as RectTransform;
		}
		// The success flag is not checked, so the position returned by the library's out parameter
		// is used even when the mapping fails.
		var isSuccess = RectTransformUtility.ScreenPointToLocalPointInRectangle(rect,screenPos, uiCamera, out pos);
		return pos;
	}


	/// <summary>
	/// 设置特效层级
	/// </summary>
	/// <param name="_eff"></param>
	/// <param name="_sortingLayer"></param>
	/// <param name="_orderInc"></param>
	public static void EffectSetOrder(GameObject _eff,SortingLayer _sortingLayer,int _orderInc){
		if(_eff != null){
			Renderer[] render = _eff.GetComponentsInChildren<Renderer>(true);
			for(int i = 0 ; i < render.Length ;i++){
                render[i].sortingLayerName = _sortingLayer.name;
				render[i].sortingOrder = _orderInc;
			}
		}
	}

	/// <summary>
	/// 获取进入配表id的类型
	/// </summary>
	/// <returns>The type.</returns>
	/// <param name="id">Identifier.</param>
	public static DXType GetType(int id)
	{
		if(id < 100) return DXType.Currency;
		else
		{
			var main = id/1000000;
			return ((main >= 10 && main <= 20) || main==99)? (DXType)main : DXType.Undefine;
		}
	}

	/// <summary>
	/// 根据卡片碎片id转换成卡片id
	/// </summary>
	/// <returns>The id2 card identifier.</returns>
	/// <param name="id">Identifier.</param>
	public static int FragId2CardId(int id)
	{
		return id -10000000;
	}

	/// <summary>
	/// 根据id获取二级类型
	/// </summary>
	/// <returns>The sub type.</returns>
	/// <param name="id">Identifier.</param>
	public static DXSubType GetSubType(int id)
	{
		if(id < 100) return (DXSubType)id;
		var sub_main = id/10000;
		var main = GetType(id);
		var t = DXSubType.Undefine;
		switch (main) {
		case DXType.Undefine:
			// Unknown main types are logged and then return Undefine rather than throwing.
			Debug.LogError(string.Format("未定义id类型{0}",id));
			break;
		case DXType.Card:
		{
			if(sub_main == 1000) {
				t = DXSubType.Troop;
			}else if(sub_main == 1001) {
				t = DXSubType.Hero;
			}else if(sub_main == 1002) {
				t = DXSubType.Skill;
			}
			break;
		}
        case DXType.Item:
            {
                t = DXSubType.Item;
                break;
            }
        case DXType.Monster:
		{
			if(sub_main == 1100) {
				t = DXSubType.Monster;
			}else if(sub_main == 1101) {
				t = DXSubType.Boss;
			}
			break;
		}
        case DXType.Property:
        {
			t = DXSubType.Property;
			break;
		}
        case DXType.Skill:
        {
			if(sub_main == 1300) {
				t = DXSubType.TroopOrHeroSkill;
			}else if(sub_main == 1301) {
				t = DXSubType.CardSkill;
			}
            else if (sub_main == 1302)
            {
                t = DXSubType.MonsterSkill;
            }
			break;
		}
		case DXType.AI:
		{
			if(sub_main == 1400) {
				t = DXSubType.TroopOrHeroAI;
			}else if(sub_main == 1401) {
				t = DXSubType.MonsterAI;
			}
			break;
		}
		case DXType.Buff:
		{
			if(sub_main == 1500) {
				t = DXSubType.Buff;
			}else if(sub_main == 1501) {
				t = DXSubType.Debuf;
			}else if(sub_main == 1502) {
				t = DXSubType.Exception;
			}
			break;
		}
		case DXType.Level:
		{
			if(sub_main == 1600) {
				t = DXSubType.Chapter;
			}else if(sub_main == 1601) {
				t = DXSubType.Level;
			}else if(sub_main == 1602) {
				t = DXSubType.Stage;
			}else if(sub_main == 1603) {
				t = DXSubType.Count;
			}else if(sub_main == 1604) {
				t = DXSubType.Group;
			}else if(sub_main == 1605) {
				t = DXSubType.Scene;
			}else if(sub_main == 1606) {
				t = DXSubType.Ground;
			}else if(sub_main == 1610) {
				t = DXSubType.Challenge;
			}
			break;
		}
		case DXType.Audio:
		{
			if(sub_main == 1800) {
				t = DXSubType.Music;
			}else if(sub_main == 1801){
				t = DXSubType.FightAudio;
			}else if(sub_main == 1802){
				t = DXSubType.UIAudio;
			}else if(sub_main == 1803){
				t = DXSubType.CharacterAudio;
			}
			break;
		}
		case DXType.Effect: {
			if(sub_main == 1900) {
				t = DXSubType.FightEffect;
			}else if(sub_main == 1901) {
				t = DXSubType.UIEffect;
			}
			break;
		}
		case DXType.Frag: {
			t = DXSubType.Frag;
			break;
		}
		case DXType.Other: {
			t = DXSubType.Other;
			break;
		}
		}
		return t;
	}

	/// <summary>
	/// 获取id的第一层第二层类型
	/// </summary>
	/// <returns>The type ns sub type.</returns>
	/// <param name="id">Identifier.</param>
	public static int[] GetTypeNSubType(int id)
	{
		var main = id/1000000;
		int[] result = new int[2];
		if(id < 100)
		{
			result[0] = 1;
			result[1] = (int)GetSubType(id);
			return result;
		}
		result[0] = main;
		result[1] = (int)GetSubType(id);
		return result;
	}

	/// <summary>
	/// 攻速值转换
	/// </summary>
	public static string GetAttackSpeedDesc(int value) {
		int level = 0;
		foreach(int[] range in Data.Constant.attack_speed_range) {
			if(value >= range[0] && value <= range[1]) {
				break;
			} else {
				level++;
			}
		}
		return Data.GetLanguage("att_speed_" + (level + 1));
	}


	/// <summary>
	/// Static, so every caller shares this one pool instance.
	/// </summary>
	public static ObjectPool<FairyGUI.GoWrapper> WrapperPool = new ObjectPool<FairyGUI.GoWrapper>(null, null);
}
