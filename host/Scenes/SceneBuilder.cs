// The scene builders' tools: objects, UI elements and the inspector's part (setting serialized fields).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class SceneBuilder
{
	const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

	/// <summary>Sets a field as the inspector would, private [SerializeField] fields too.</summary>
	public static void Set(object obj, string field, object value)
	{
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, Fields);
			if (info != null) { info.SetValue(obj, value); return; }
		}
		throw new MissingFieldException(obj.GetType().Name, field);
	}

	/// <summary>A new object under parent (a root when parent is null), with a RectTransform under a UI parent.</summary>
	public static GameObject Object(string name, Transform parent = null, bool active = true, bool ui = false)
	{
		GameObject go = ui || parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Object(name, parent, active).AddComponent<T>();
	}

	/// <summary>A root canvas for a scene's UI.</summary>
	public static RectTransform Canvas(string name)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.AddComponent<Canvas>();
		return (RectTransform)go.transform;
	}

	/// <summary>Stretches a UI object over the part of its parent between the anchors (fractions of the parent's
	/// rectangle), as the inspector's anchor presets do.</summary>
	public static RectTransform Stretch(GameObject go, Vector2 anchorMin, Vector2 anchorMax)
	{
		RectTransform rect = (RectTransform)go.transform;
		rect.anchorMin = anchorMin;
		rect.anchorMax = anchorMax;
		rect.sizeDelta = Vector2.zero;
		rect.anchoredPosition = Vector2.zero;
		return rect;
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>A button whose click runs onClick (the listener the inspector's On Click list would hold).</summary>
	public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
	{
		Button button = Add<Button>(name, parent);
		button.gameObject.AddComponent<Image>();
		if (onClick != null) button.onClick.AddListener(onClick);
		if (label != null) Text("Text", button.transform, label);
		return button;
	}

	/// <summary>A localisation entry for the key, as the inspector's asset reference would hold it.</summary>
	public static LocalisationEntry Entry(string key)
	{
		LocalisationEntry entry = ScriptableObject.CreateInstance<LocalisationEntry>();
		entry.name = key;
		return entry;
	}

	/// <summary>Fills the unset fields of one of the game's components as its inspector holds them: a field of a
	/// GameObject or component type gets a child object named after the field (inactive for popups; for a prefab, an
	/// object outside the scene, registered as a prefab), whose game components are filled the same way down to depth
	/// more levels; an asset field gets a blank asset; lists and arrays start empty. Fields set before are kept.</summary>
	public static void Wire(Component component, int depth)
	{
		for (Type type = component.GetType(); type != null && type.Assembly == typeof(GlobalAppData).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(Fields))
			{
				if (field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)) continue;
				Type fieldType = field.FieldType;
				object value = field.GetValue(component);
				if (value is UnityEngine.Object unityObject ? unityObject != null : value != null) continue;
				if (fieldType.IsArray)
					field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
				else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
					field.SetValue(component, Activator.CreateInstance(fieldType));
				else if (fieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
					field.SetValue(component, Reference(component, field, depth));
				else if (typeof(ScriptableObject).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
					field.SetValue(component, ScriptableObject.CreateInstance(fieldType));
			}
		}
	}

	static int prefabCount;

	static object Reference(Component owner, FieldInfo field, int depth)
	{
		Type fieldType = field.FieldType;
		Func<Transform, GameObject> make = parent =>
		{
			GameObject go = Object(field.Name, parent, !IsPopup(field), fieldType == typeof(RectTransform));
			if (typeof(Transform).IsAssignableFrom(fieldType) || fieldType == typeof(GameObject)) return go;
			Component child = go.AddComponent(fieldType);
			if (depth > 0 && fieldType.Assembly == typeof(GlobalAppData).Assembly) Wire(child, depth - 1);
			return go;
		};
		GameObject made;
		if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
		{
			string path = "Scene/" + owner.GetType().Name + "/" + field.Name + "/" + ++prefabCount;
			Engine.RegisterPrefab(path, () => make(null));
			made = Resources.Load<GameObject>(path);
		}
		else made = make(owner.transform);
		return fieldType == typeof(GameObject) ? (object)made : made.GetComponent(fieldType);
	}

	static bool IsPopup(FieldInfo field)
	{
		return field.Name.IndexOf("popup", StringComparison.OrdinalIgnoreCase) >= 0
			|| field.FieldType.Name.IndexOf("popup", StringComparison.OrdinalIgnoreCase) >= 0;
	}
}
