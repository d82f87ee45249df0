// Stand-in of Unity's serializer for running the project's scripts without Unity: the defaults
// AddComponent gives to null serialized fields, and the field copies Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		/// <summary>
		/// Nesting stops at seven levels here, while Unity's serializer stops at ten.
		/// </summary>
		const int MaxDepth = 7;
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsEngine(Type t) { return t.Namespace == "UnityEngine" || t.Namespace == "UnityEngine.AI"; }

		// Engine types keep all their state but what is marked NonSerialized; scripts and plain
		// classes keep public and [SerializeField] fields, as Unity's serializer does.
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly)
						continue;
					if (IsEngine(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						yield return f;
				}
		}

		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && t.GetConstructor(Type.EmptyTypes) != null;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static void FillSerializedFields(object obj)
		{
			if (!IsEngine(obj.GetType()))
				Fill(obj, new List<Type> { obj.GetType() });
		}

		static void Fill(object obj, List<Type> stack)
		{
			foreach (FieldInfo f in SerializedFields(obj.GetType()).Where(f => !IsEngine(f.DeclaringType)))
			{
				Type t = f.FieldType;
				object value = f.GetValue(obj);
				if (value == null)
				{
					if (t == typeof(string))
						value = "";
					else if (t.IsArray && t.GetArrayRank() == 1)
						value = System.Array.CreateInstance(t.GetElementType(), 0);
					else if (IsList(t) || t == typeof(AnimationCurve))
						value = Activator.CreateInstance(t);
					else if (IsPlainSerializable(t) && !stack.Contains(t) && stack.Count < MaxDepth)
						value = Activator.CreateInstance(t);
					f.SetValue(obj, value);
				}
				if (value != null && IsPlainSerializable(t) && !stack.Contains(t) && stack.Count < MaxDepth)
				{
					stack.Add(t);
					Fill(value, stack);
					stack.RemoveAt(stack.Count - 1);
				}
			}
		}

		internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParentKeepLocal(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Skip(1))
			{
				var clone = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.gameObject = copy;
				copy.components.Add(clone);
				World.components.Add(clone);
				map[c] = clone;
			}
			foreach (Transform child in source.transform.children.ToArray())
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static void CopyComponents(Dictionary<object, object> map)
		{
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, map, 0);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
				return null;
			if (value is Object obj)
				return map.TryGetValue(obj, out object mapped) ? mapped : obj;
			Type t = value.GetType();
			if (value is System.Array array)
			{
				System.Array copy = System.Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (IsList(t))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map, depth));
				return list;
			}
			if (t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false))
			{
				if (depth >= MaxDepth)
					return null;
				object copy = Activator.CreateInstance(t, true);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	/// <summary>
	/// The limits are dropped here, unlike Unity's RangeAttribute, which keeps them in its min and
	/// max fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	/// <summary>
	/// The tooltip text is dropped here, while Unity's TooltipAttribute keeps it in its tooltip
	/// field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	/// <summary>
	/// Only the parameterless form exists here; Unity's SpaceAttribute can also take a height.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SpaceAttribute : Attribute { }
}
