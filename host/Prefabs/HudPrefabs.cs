// The HUD's dynamic elements that IngameUI instantiates by DynamicUIElementType (its UIElementConfigs point at these
// prefabs): health bars, deploy timers, the energy cost pop-up, conquer bars, indicators, hangars, unit info.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// Registers one prefab factory per dynamic HUD element, each under its path in Elements, so the
/// path IngameUI looks up and the one registered are the same string. Each factory builds a fresh
/// object with a RectTransform through Element, fills the list fields its component reads, then
/// passes it to Wire. The plainer elements go through Wired, which always passes 1; the health bar
/// and the energy pop-up pass 0 instead.
/// </summary>
public static class HudPrefabs
{
	/// <summary>
	/// A type left out of this map makes RegisterAll's indexer throw KeyNotFoundException, and a
	/// duplicate key throws when the static initializer runs.
	/// </summary>
	public static readonly Dictionary<DynamicUIElementType, string> Elements = new Dictionary<DynamicUIElementType, string>
	{
		{ DynamicUIElementType.HealthBar, "UI/HealthBar" },
		{ DynamicUIElementType.DeployTimer, "UI/DeployTimer" },
		{ DynamicUIElementType.EnergyPoints, "UI/EnergyCosts" },
		{ DynamicUIElementType.ConquerBar, "UI/ConquerBar" },
		{ DynamicUIElementType.Indicator, "UI/Indicator" },
		{ DynamicUIElementType.Hangar, "UI/Hangar" },
		{ DynamicUIElementType.UnitInfo, "UI/UnitInfo" },
	};

	public static void RegisterAll()
	{
		Engine.RegisterPrefab(Elements[DynamicUIElementType.HealthBar], () =>
		{
			HealthBar bar = Element<HealthBar>("HealthBar");
			var icons = new List<Image>();
			// Exactly three hero icons, one per stage, are built and handed to the private field
			// by name through Set.
			for (int i = 0; i < 3; i++) icons.Add(Add<Image>("HeroIcon" + i, bar.transform, false));
			Set(bar, "ImgHeroUnitIconsPerStage", icons);
			Wire(bar, 0);
			return bar.gameObject;
		});
		Engine.RegisterPrefab(Elements[DynamicUIElementType.DeployTimer], () => Wired<DeployTimer>("DeployTimer"));
		Engine.RegisterPrefab(Elements[DynamicUIElementType.EnergyPoints], () =>
		{
			EnergyCostsElement element = Element<EnergyCostsElement>("EnergyCosts");
			element.Animator = element.gameObject.AddComponent<Animator>();
			element.Animator.AddState("Idle");
			// Both play states last one second and then move to Done, whose AnimatorFinished
			// behaviour reports the end; Idle gets no transition here.
			element.Animator.AddState("PlayPlayer1", 1f, "Done");
			element.Animator.AddState("PlayPlayer2", 1f, "Done");
			element.Animator.AddState("Done");
			element.Animator.AddBehaviour(new AnimatorFinished(), "Done");
			Wire(element, 0);
			return element.gameObject;
		});
		Engine.RegisterPrefab(Elements[DynamicUIElementType.ConquerBar], () => Wired<ConquerBarElement>("ConquerBar"));
		Engine.RegisterPrefab(Elements[DynamicUIElementType.Indicator], () => Wired<IndicatorUIElement>("Indicator"));
		Engine.RegisterPrefab(Elements[DynamicUIElementType.Hangar], () =>
		{
			// One empty cell per hangar slot, six at most (HangarUIElement's MaxHangarElements).
			HangarUIElement hangar = Element<HangarUIElement>("Hangar");
			hangar.HangarEmptyElements = new List<GameObject>();
			for (int i = 0; i < 6; i++)
				hangar.HangarEmptyElements.Add(Object("EmptySlot" + i, hangar.transform));
			Wire(hangar, 1);
			return hangar.gameObject;
		});
		Engine.RegisterPrefab(Elements[DynamicUIElementType.UnitInfo], () =>
		{
			// The energy icon for enough energy and the one for too little.
			UnitInfoElementHandler info = Element<UnitInfoElementHandler>("UnitInfo");
			info.EnergyIcons = new List<GameObject> { Object("EnergyIcon", info.transform), Object("NoEnergyIcon", info.transform, false) };
			Wire(info, 1);
			return info.gameObject;
		});
	}

	static T Element<T>(string name) where T : Component
	{
		// The RectTransform is passed at construction, so the component is added to an object that
		// already has a UI transform.
		return new GameObject(name, typeof(RectTransform)).AddComponent<T>();
	}

	static GameObject Wired<T>(string name) where T : Component
	{
		T element = Element<T>(name);
		Wire(element, 1);
		return element.gameObject;
	}
}
