// LuckyBoxScene, loaded over the current scene by LuckyBoxProvider to show a box's contents: the
// LuckyBoxLootDisplayHandler (a root object, inactive until the provider shows it) with one box model per box
// name, the coin, gem and unit cards, the item texts, the overview and the tap area. Each box model's animator
// waits closed ("lucky_box_ani_01"); its opening clip calls triggerFXinAnimation.showCard by an animation event,
// which starts the reveal; later taps pop it again ("lucky_box_now") until it is done ("lucky_box_done").
using System;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class LuckyBoxScene
{
	public const string Name = "LuckyBoxScene";

	/// <summary>The box models, named as the boxes' luckyBoxData name (and credit_box for gems).</summary>
	static readonly string[] BoxNames = { "free_box", "battle_box", "epic_box", "legend_box", "silver_box", "wood_box",
		"gold_box", "diamond_box", "coin_box", "reward_box", "credit_box" };

	static readonly Color32[] RarityColors = { new Color32(255, 255, 255, 255), new Color32(0, 102, 255, 255),
		new Color32(153, 0, 204, 255), new Color32(255, 204, 0, 255) };

	const int OverviewSlots = 8;

	public static void Build()
	{
		RectTransform canvas = Canvas("LuckyBox");
		canvas.gameObject.SetActive(false);
		LuckyBoxLootDisplayHandler handler = canvas.gameObject.AddComponent<LuckyBoxLootDisplayHandler>();

		GameObject[] boxes = new GameObject[BoxNames.Length];
		for (int i = 0; i < boxes.Length; i++)
		{
			boxes[i] = Object(BoxNames[i], canvas, false);
			Animator animator = boxes[i].AddComponent<Animator>();
			animator.AddState("lucky_box_ani_01");
			animator.AddState("lucky_box_open");
			animator.AddState("lucky_box_now");
			animator.AddState("lucky_box_done");
			animator.AddTransition("lucky_box_ani_01", "lucky_box_open", "lucky_box_now");
			animator.AddBehaviour(new ClipEvent { Function = "showCard" }, "lucky_box_open");
			Set(boxes[i].AddComponent<triggerFXinAnimation>(), "displayHandler", handler);
		}
		Set(handler, "luckyBoxPrefabs", boxes);
		Set(handler, "boxSound", Add<AudioSource>("BoxSound", canvas));
		Set(handler, "normalCardSound", Add<AudioSource>("NormalCardSound", canvas));
		Set(handler, "rareCardSound", Add<AudioSource>("RareCardSound", canvas));
		Set(handler, "CardFrontMaterial", new Material());
		Set(handler, "boxNameTF", Text("BoxName", canvas));

		Engine.RegisterPrefab("Scene/LootBoxCard", () => Card("LootBoxCard", null).gameObject);
		Set(handler, "cardPrefab", Resources.Load<GameObject>("Scene/LootBoxCard"));
		Set(handler, "cardHolder", Object("Cards", canvas).transform);
		Set(handler, "scCard", Card("CoinCard", canvas));
		Set(handler, "hcCard", Card("GemCard", canvas));

		GameObject overlay = Object("UIOverlay", canvas, false);
		GameObject item = Object("Item", overlay.transform, false);
		Set(handler, "nameTF", Text("Name", item.transform));
		Set(handler, "amountTF", Text("Amount", item.transform));
		Set(handler, "bonusTF", Text("Bonus", item.transform));
		GameObject newCard = Text("New", item.transform, "New card!").gameObject;
		newCard.SetActive(false);
		Set(handler, "newCardDisplay", newCard);
		CardUpgradeDisplay upgrade = Add<CardUpgradeDisplay>("Upgrade", item.transform);
		Wire(upgrade, 0);
		Set(handler, "upgradeData", upgrade);
		Set(handler, "UIItemField", item);
		Set(handler, "UIOverlay", overlay);
		Set(handler, "bonus", Entry("ui_box_bonus"));

		GameObject overview = Object("Overview", overlay.transform, false);
		LootBoxCardHandler[] overviewCards = new LootBoxCardHandler[OverviewSlots];
		for (int i = 0; i < overviewCards.Length; i++) overviewCards[i] = Card("Card" + (i + 1), overview.transform);
		Set(handler, "cardOverviewCards", overviewCards);
		GameObject coins = Object("Coins", overview.transform, false);
		Set(handler, "cardOverviewSCTF", Text("Amount", coins.transform));
		GameObject gems = Object("Gems", overview.transform, false);
		Set(handler, "cardOverviewHCTF", Text("Amount", gems.transform));
		Set(handler, "cardOverviewSCDisplay", coins);
		Set(handler, "cardOverviewHCDisplay", gems);
		Set(handler, "cardOverview", overview);
		// The whole screen takes the taps.
		Button("Tap", overlay.transform, handler.OnClick);
	}

	/// <summary>A loot card: its animator goes to the state its trigger names (card_go, card_die).</summary>
	static LootBoxCardHandler Card(string name, Transform parent)
	{
		LootBoxCardHandler card = Object(name, parent, true, true).AddComponent<LootBoxCardHandler>();
		card.anim = card.gameObject.AddComponent<Animator>();
		card.anim.AddState("card_idle");
		card.anim.AddState("card_go");
		card.anim.AddState("card_die");
		card.unitIconHolder = Add<Image>("Icon", card.transform);
		card.rarityDisplay = Add<Image>("Rarity", card.transform);
		card.rarityColors = RarityColors;
		card.quantityTF = Text("Amount", card.transform);
		card.newCardDisplay = Object("New", card.transform, false);
		return card;
	}

	/// <summary>An animation clip's event: calls the function on the animator's object when the state starts.</summary>
	sealed class ClipEvent : StateMachineBehaviour
	{
		public string Function;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.gameObject.SendMessage(Function);
		}
	}
}
