using UnityEngine;

// NULL tests that also count destroyed engine objects and removed nodes as null, for any object.
public static class ExtensionUINode
{
	public static bool IsNULL(this object _Obj)
	{
		if (_Obj == null)
			return true;
		UINode node = _Obj as UINode;
		if ((object)node != null)
			return node == null || node.IsNeedToBeNULL();
		Object engineObject = _Obj as Object;
		if ((object)engineObject != null)
			return engineObject == null;
		return false;
	}

	public static bool IsNotNULL(this object _Obj)
	{
		return !IsNULL(_Obj);
	}

	// Same object, or both NULL.
	public static bool IsEqual(this object _A, object _B)
	{
		bool a = IsNULL(_A);
		bool b = IsNULL(_B);
		if (a || b)
			return a && b;
		return ReferenceEquals(_A, _B);
	}

	public static bool IsNotEqual(this object _A, object _B)
	{
		return !IsEqual(_A, _B);
	}

	public static T CreateObject<T>(this UINode _Group, string _ID) where T : UINode
	{
		return UITools.CreateObject<T>(_Group, _ID);
	}
}
