/*
 * Static helpers for MD5 hex digests of files, strings and bytes; for finding, adding and removing
 * child objects and components in a Unity hierarchy; for turning number arrays into Vector3
 * values; and for picking rich-text color templates by quality level. The largest part is a
 * reflection-based merge for protobuf-net message objects. IncUpdateData is the public entry
 * point, and IncUpdateDataType walks the source object's public properties. For each property it
 * copies the value, recurses into it or combines lists, according to the property's Specified flag
 * and two list flags. The methods share no state, and each call works only on its arguments.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using System.Reflection;
using System;
using System.Security.Cryptography;
using System.Linq;

public class Util
{
    /// <summary>
    /// Streams the file through MD5 and returns the 16-byte digest as 32 lowercase hex characters;
    /// any failure, such as a missing file, is rethrown as a plain Exception that carries only the
    /// original message.
    /// </summary>
    public static string md5file(string file)
    {
        try
        {
            FileStream fs = new FileStream(file, FileMode.Open);
            byte[] retVal = new MD5CryptoServiceProvider().ComputeHash(fs);
            fs.Close();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // x2 writes each byte as two lowercase hex digits, so byte 10 becomes 0a and the
                // result always has 32 characters.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }
    /// <summary>
    /// Hashes the UTF-8 bytes of the text, so the digest depends on the characters and not on a
    /// platform default encoding; the output format matches md5file.
    /// </summary>
    public static string md5String(string str)
    {

        byte[] retVal = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(str));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < retVal.Length; i++)
        {
            sb.Append(retVal[i].ToString("x2"));
        }
        return sb.ToString();
    }
    /// <summary>
    /// Gives the same digest and hex format as md5String, taken straight from a byte array.
    /// </summary>
    public static string md5Bytes(byte[] data)
    {
        byte[] retVal = new MD5CryptoServiceProvider().ComputeHash(data);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < retVal.Length; i++)
        {
            sb.Append(retVal[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// True on the iOS player and on the macOS player and editor.
    /// </summary>
    public static bool isApplePlatform
    {
        get
        {
            return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;
        }
    }

    // Find 的简单封装
    public static T Get<T>(GameObject go, string subnode) where T : Component
    {
        // Returns null when the object is null, when nothing is found at the path, or when the
        // found child has no T; subnode may be a slash-separated path below the object.
        if (go != null)
        {
            Transform sub = go.transform.Find(subnode);
            if (sub != null) return sub.GetComponent<T>();
        }
        return null;
    }
    /// <summary>
    /// Same lookup as the GameObject overload, starting from a Transform.
    /// </summary>
    public static T Get<T>(Transform go, string subnode) where T : Component
    {
        if (go != null)
        {
            Transform sub = go.Find(subnode);
            if (sub != null) return sub.GetComponent<T>();
        }
        return null;
    }

    public static T Get<T>(Component go, string subnode) where T : Component
    {
        return go.transform.Find(subnode).GetComponent<T>();
    }

    // Find 并增加Component
    public static T Add<T>(GameObject go) where T : Component
    {
        // Removes every existing T on the object before adding a new one, so the caller gets a
        // freshly initialised component; Destroy takes effect at the end of the frame, so the old
        // and new components briefly exist side by side. A null object returns null.
        if (go != null)
        {
            var list = go.GetComponents<T>();
            for (int i = 0; i < list.Length; ++i)
            {
                if (list[i] != null)
                    GameObject.Destroy(list[i]);
            }
            T comp = go.AddComponent<T>();
            return comp;
        }
        return null;
    }

    /// <summary>
    /// Forwards to the GameObject overload for the transform's object.
    /// </summary>
    public static T Add<T>(Transform go) where T : Component
    {
        return Add<T>(go.gameObject);
    }

    // Find子集下GameObject
    public static GameObject Child(GameObject go, string subnode)
    {
        // Returns the GameObject at the path below go, or null when nothing matches.
        return Child(go.transform, subnode);
    }

    public static GameObject Child(Transform go, string subnode)
    {
        Transform tran = go.Find(subnode);
        if (tran == null) return null;
        return tran.gameObject;
    }

    public static GameObject Peer(GameObject go, string subnode)
    {
        return Peer(go.transform, subnode);
    }

    /// <summary>
    /// Looks up a sibling by searching from the parent, so subnode is resolved relative to the
    /// parent and can also name go itself.
    /// </summary>
    public static GameObject Peer(Transform go, string subnode)
    {
        Transform tran = go.parent.Find(subnode);
        if (tran == null) return null;
        return tran.gameObject;
    }

    /// <summary>
    /// Destroys every child; walking from the last index down keeps each GetChild index valid.
    /// </summary>
    public static void ClearChild(Transform go)
    {
        if (go == null) return;
        for (int i = go.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(go.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Resolves the type by prefixing the class name with the assembly name, so for assembly Game
    /// and class Foo it looks up Game.Foo; the class must sit in a namespace named after its
    /// assembly.
    /// </summary>
    public static Component AddComponent(GameObject go, string assembly, string classname)
    {
        Type type = Assembly.Load(assembly).GetType(assembly + "." + classname);
        Component c = go.AddComponent(type);
        return c;
    }

    /// <summary>
    /// Returns the existing T if there is one and adds one only when there is none, so repeated
    /// calls never stack duplicates.
    /// </summary>
    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T t = go.GetComponent<T>();
        if (t != null)
            return t;

        return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds the slash-separated path from the root down to obj, then keeps only the last depth
    /// segments; depth 0, or a depth larger than the number of segments, returns the whole path.
    /// </summary>
    public static string GetHierachy(GameObject obj, int depth = 0)
    {
        if (obj == null)
            return "";

        string path = obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            path = obj.name + "/" + path;
        }

        if (depth == 0)
            return path;
        // Example: with root A, child B and obj C at depth 2, the path A/B/C splits into three
        // parts, the loop starts at index 1 and the result is B/C.
        string[] splist = path.Split('/');
        if (splist.Length - depth < 0)
            return path;
        string newPath = "";
        for (int i = splist.Length - depth; i < splist.Length; i++)
        {
            newPath += splist[i];
            if (i != splist.Length - 1)
            {
                newPath += "/";
            }
        }
        path = newPath;
        return path;
    }

    // play video
    public static void PlayVideo(string path)
    {
        // Plays the movie full screen over black, stops on any input and scales it to fill the
        // screen while keeping its aspect ratio.
        Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
    }

    //反射获取某个对象的某个字段的值
    public static object GetFeildByName(string feildName, object o)
    {
        // Reads a public property, not a field, by name; a null object returns null.
        object value = null;
        if (o == null)
        {
            return value;
        }
        System.Type t = o.GetType();
        value = t.GetProperty(feildName).GetValue(o, null);
        return value;
    }

    //根据不同品质获取不同的颜色格式
    public static string GetQualityColor(int q)
    {
        string[] color = new string[5]{
            "<color=#e5e4e4>{0}</color>",
            "<color=#4fff4c>{0}</color>",
            "<color=#0d9efb>{0}</color>",
            "<color=#f44cff>{0}</color>",
            "<color=#ffdb4c>{0}</color>"
        };
        // Quality is one-based: q 3 picks index 2, and any value outside 1 to 5 gets the white
        // template; each template's {0} slot takes the text to color.
        if (q >= 1 && q <= color.Length)
        {
            return color[q - 1];
        }
        return "<color=#ffffff>{0}</color>";
    }


    /// <summary>
    /// Sets the layer on the object and then, recursively and depth-first, on every descendant.
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        var transform = go.transform;
        int cnt = transform.childCount;
        for (int i = 0; i < cnt; i++)
        {
            SetLayer(transform.GetChild(i).gameObject, layer);
        }
    }
    /// <summary>
    /// Any array whose length is not exactly 3 gives Vector3.zero instead of a partial vector.
    /// </summary>
    public static Vector3 Array2Vector3(int[] arr)
    {
        if (arr.Length != 3)
        {
            return Vector3.zero;
        }
        return new Vector3(arr[0], arr[1], arr[2]);
    }

    /// <summary>
    /// Convert.ToSingle accepts any convertible element, such as a boxed int, a double or a numeric
    /// string.
    /// </summary>
    public static Vector3 Array2Vector3(object[] arr)
    {
        if (arr.Length != 3)
        {
            return Vector3.zero;
        }
        return new Vector3(Convert.ToSingle(arr[0]), Convert.ToSingle(arr[1]), Convert.ToSingle(arr[2]));
    }

    public static Vector3 Array2Vector3(float[] arr)
    {
        if (arr.Length != 3)
        {
            return Vector3.zero;
        }
        return new Vector3(arr[0], arr[1], arr[2]);
    }

    /// <summary>
    /// Reads consecutive triples as vectors, so 6 values give (a0,a1,a2) and (a3,a4,a5); fewer than
    /// 3 values give a one-element array holding Vector3.zero.
    /// </summary>
    public static Vector3[] Array2Vector3Ex(float[] arr)
    {
        if (arr.Length < 3)
        {
            return new Vector3[] { Vector3.zero };
        }
        Vector3[] vecs = new Vector3[arr.Length / 3];
        int selfIndex = 0;
        for (int i = 0; i < arr.Length; i += 3)
        {
            vecs[selfIndex] = new Vector3(arr[i], arr[i + 1], arr[i + 2]);
            selfIndex++;
        }
        return vecs;
    }

    /// <summary>
    /// Integer version of the float overload, with the same grouping and fallback.
    /// </summary>
    public static Vector3[] Array2Vector3Ex(int[] arr)
    {
        if (arr.Length < 3)
        {
            return new Vector3[] { Vector3.zero };
        }
        Vector3[] vecs = new Vector3[arr.Length / 3];
        int selfIndex = 0;
        for (int i = 0; i < arr.Length; i += 3)
        {
            vecs[selfIndex] = new Vector3(arr[i], arr[i + 1], arr[i + 2]);
            selfIndex++;
        }
        return vecs;
    }

    /// <summary>
    /// Merges Source into Desc in place, one property at a time over Source's public properties. A
    /// null Source changes nothing. A null Desc is replaced by Source itself, and that reaches the
    /// caller only through the ref; nested calls write it back with SetValue.
    /// </summary>
    private static void IncUpdateDataType(ref object Desc, ref object Source, bool _listCover = false, bool _autoCombineList = false)
    {
        if (Source == null)
        {
            return;
        }
        if (Desc == null)
        {
            Desc = Source;
            return;
        }

        System.Type stype = Source.GetType();
        PropertyInfo[] finfos = stype.GetProperties();
        foreach (PropertyInfo field in finfos)
        {
            // The presence flags themselves are skipped here and read below through
            // specifiedField; any bool whose name contains Specified anywhere is treated as such a
            // flag.
            if (field.Name.Contains("Specified") && field.PropertyType == typeof(bool))
            {
                continue;
            }
            // Nested messages are merged recursively and then written back, so a null nested Desc
            // takes Source's object; the list flags are not passed down and apply only at the top
            // level.
            if (typeof(ProtoBuf.IExtensible).IsAssignableFrom(field.PropertyType))
            {
                object vSourceField = field.GetValue(Source, null);
                object vDescField = field.GetValue(Desc, null);
                IncUpdateDataType(ref vDescField, ref vSourceField, false, false);
                field.SetValue(Desc, vDescField, null);
                continue;
            }

            PropertyInfo specifiedField = stype.GetProperty(field.Name + "Specified");
            // Cover mode replaces Desc's list as a whole: by reference when the property has a
            // setter, otherwise by clearing Desc's list and adding Source's elements one by one.
            // The continue means cover mode wins over combine mode and the Specified check for the
            // same property.
            if (_listCover && field.PropertyType.IsGenericType && field.PropertyType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                if (field.CanWrite)
                {
                    object vSourceField = field.GetValue(Source, null);
                    field.SetValue(Desc, vSourceField, null);
                }
                else
                {
                    object vSourceField = field.GetValue(Source, null);
                    object vDescField = field.GetValue(Desc, null);

                    System.Type vListStype = vDescField.GetType();
                    MethodInfo vClear = vListStype.GetMethod("Clear");
                    MethodInfo vAdd = vListStype.GetMethod("Add");
                    vClear.Invoke(vDescField, null);
                    PropertyInfo sItem = vListStype.GetProperty("Item");
                    int vSourceCount = (int)vListStype.GetProperty("Count").GetValue(vSourceField, null);
                    for (int i = 0; i < vSourceCount; i++)
                    {
                        object var = sItem.GetValue(vSourceField, new object[] { i });
                        vAdd.Invoke(vDescField, new object[] { var });
                    }
                }
                continue;
            }
            //特殊处理重复字段问题，增量更新配置时需要。
            //如果需要增量更新List元素，那么List中每个元素的第一个元素，必须是其唯一建，以区别增/删/改
            if (_autoCombineList && field.PropertyType.IsGenericType && field.PropertyType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                // Combine mode keys each reference-type element by the value of its first
                // reflected property. A Source element whose key matches a Desc element replaces
                // it: the old one is removed and the new one is appended at the end. One with no
                // match is appended. Example: Desc [{1,a},{2,b}] with Source [{1,x}] becomes
                // [{2,b},{1,x}].
                bool hasRepeatKey = false;
                object vSourceField = field.GetValue(Source, null);
                object vDescField = field.GetValue(Desc, null);

                System.Type vListStype = vDescField.GetType();
                System.Type vListTargetType = vSourceField.GetType();

                MethodInfo vAdd = vListStype.GetMethod("Add");
                PropertyInfo dItem = vListStype.GetProperty("Item");
                PropertyInfo sItem = vListTargetType.GetProperty("Item");
                // Desc's count is read once before the loop; each removal is paired with an
                // addition, so that count stays a valid bound for the search.
                int vDescCount = (int)vListStype.GetProperty("Count").GetValue(vDescField, null);
                int vSourceCount = (int)vListTargetType.GetProperty("Count").GetValue(vSourceField, null);

                for (int i = 0; i < vSourceCount; i++)
                {
                    hasRepeatKey = false;
                    object TargetObject = sItem.GetValue(vSourceField, new object[] { i });
                    System.Type ElmentType = TargetObject.GetType();

                    object vTargetKeyToValue = null;
                    object vDescObjectTmp = null;
                    // Value-type elements have no key property, so they are added only when Desc
                    // does not already hold an equal value.
                    if (!ElmentType.IsValueType)
                    {
                        vTargetKeyToValue = ElmentType.GetProperties()[0].GetValue(TargetObject, null);
                    }
                    else
                    {
                        if ((bool)vListStype.GetMethod("Contains").Invoke(vDescField, new object[] { TargetObject }))
                        {
                            continue;
                        }
                        else
                        {
                            vAdd.Invoke(vDescField, new object[] { TargetObject });
                            continue;
                        }
                    }

                    for (int j = 0; j < vDescCount; j++)
                    {
                        object tmpObj = dItem.GetValue(vDescField, new object[] { j });
                        vDescObjectTmp = tmpObj.GetType().GetProperties()[0].GetValue(tmpObj, null);

                        if (vTargetKeyToValue.Equals(vDescObjectTmp))
                        {
                            vListStype.GetMethod("Remove").Invoke(vDescField, new object[] { tmpObj });
                            vAdd.Invoke(vDescField, new object[] { TargetObject });
                            hasRepeatKey = true;
                            break;
                        }
                    }
                    if (!hasRepeatKey)
                    {
                        vAdd.Invoke(vDescField, new object[] { TargetObject });
                    }
                }
            }
            // From here a property is written only when Source marks it as set through a true
            // NameSpecified flag; without such a flag, or with it false, Desc keeps its value.
            if (specifiedField != null && (bool)specifiedField.GetValue(Source, null))
            {
                if (field.PropertyType.IsGenericType)
                {
                    if (field.PropertyType.GetGenericTypeDefinition() == typeof(System.Nullable<>))
                    {
                        if (field.CanWrite)
                        {
                            object vVarField = field.GetValue(Source, null);
                            field.SetValue(Desc, vVarField, null);
                        }
                    }
                    else if (field.PropertyType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                    {
                        // A list of messages is swapped in through its setter or, when the
                        // property is read-only, merged element by element: item i of Source is
                        // merged into item i of Desc for each index of Source.
                        System.Type vType = field.PropertyType.GetGenericArguments()[0];
                        if (typeof(ProtoBuf.IExtensible).IsAssignableFrom(vType))
                        {
                            object vSourceField = field.GetValue(Source, null);
                            object vDescField = field.GetValue(Desc, null);
                            if (field.CanWrite)
                            {
                                field.SetValue(Desc, vSourceField, null);
                            }
                            else
                            {
                                System.Type vListStype = vSourceField.GetType();
                                PropertyInfo sItem = vListStype.GetProperty("Item");
                                int vSourceCount = (int)vListStype.GetProperty("Count").GetValue(vSourceField, null);
                                for (int i = 0; i < vSourceCount; i++)
                                {
                                    object var = sItem.GetValue(vSourceField, new object[] { i });
                                    object var2 = sItem.GetValue(vDescField, new object[] { i });
                                    IncUpdateDataType(ref var2, ref var, false, false);
                                    sItem.SetValue(vDescField, var2, new object[] { i });
                                }
                            }
                        }
                        else
                        {
                            if (field.CanWrite)
                            {
                                object vVarField = field.GetValue(Source, null);
                                field.SetValue(Desc, vVarField, null);
                            }
                        }
                    }
                }
                else
                {
                    // Non-generic values such as numbers, strings and enums are copied through the
                    // setter; read-only properties are left as they are.
                    if (field.CanWrite)
                    {
                        object vVarField = field.GetValue(Source, null);
                        field.SetValue(Desc, vVarField, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Public entry point: copies both arguments into object locals because the recursive merge
    /// takes them by ref, then passes the list flags through. Desc is changed in place, and the
    /// caller's reference is never reassigned.
    /// </summary>
    public static void IncUpdateData<T>(T Desc, T Source, bool _listCover = false, bool _autoCombineList = false) where T : class, ProtoBuf.IExtensible
    {
        object obj_Source = Source;
        object obj_Desc = Desc;
        IncUpdateDataType(ref obj_Desc, ref obj_Source, _listCover, _autoCombineList);
    }
}
