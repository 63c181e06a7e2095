/*
 * Builds the object Resources.Load returns for a path under prefabs/ or particle/. The object is a
 * GameObject named after the path's last segment, with a box collider, a renderer and the
 * components listed for the first prefix in _table that the path matches. Wiring.Fill then fills
 * its fields, and Shape adds the child parts and values that the game looks up by type. The static
 * constructor registers every listed type with Wiring before the first build and names the fields
 * Fill must leave empty.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	// What Resources.Load("prefabs/...") finds: a GameObject with the components the loading code looks up.
	// No art: a box collider stands for the mesh the finger would touch.
	public static class Prefabs
	{
		// Path prefix (after "prefabs/") and the components its prefab carries.
		private static readonly (string prefix, Type[] components)[] _table = {
			("items/table_", new[] { typeof(Table), typeof(HostTable), typeof(SimpleSelectableItem) }),
			("items/chair_", new[] { typeof(Chair), typeof(SimpleSelectableItem) }),
			("items/counter_", new[] { typeof(ProductCounter), typeof(ActionSelectableItem) }),
			("items/creator_", new[] { typeof(ProductCreator), typeof(ActionSelectableItem) }),
			("items/product_", new[] { typeof(ProductLifeCycle) }),
			("items/plate_", new[] { typeof(ProductPool), typeof(Product) }),
			("items/wall_", new[] { typeof(Wall) }),
			("items/tile_", new[] { typeof(Tile) }),
			("items/walldecor_", new[] { typeof(WallDecoration), typeof(SimpleSelectableItem) }),
			("items/robot_", new[] { typeof(FunctionalItemBtn) }),
			("items/decor_", new[] { typeof(SimpleSelectableItem) }),
			("items/", new Type[0]),
			("vip/", new[] { typeof(Customer), typeof(SimpleWalkAgentComponent) }),
			("customer", new[] { typeof(Customer), typeof(SimpleWalkAgentComponent) }),
			("staff/", new[] { typeof(Staff), typeof(SimpleWalkAgentComponent) }),
			("notes/", new[] { typeof(NormalNote) }),
			("visual/coinsDisplay", new[] { typeof(CoinsDisplayInfo), typeof(Rigidbody) }),
			("visual/premiumCoinsDisplay", new[] { typeof(CoinsDisplayInfo), typeof(Rigidbody) }),
			("visual/coins", new[] { typeof(CoinsReward), typeof(CoinsRewardDetector), typeof(Rigidbody) }),
			("visual/pcoins", new[] { typeof(CoinsReward), typeof(CoinsRewardDetector), typeof(Rigidbody) }),
			("visual/garbages_", new[] { typeof(CoinsReward), typeof(CoinsRewardDetector), typeof(Rigidbody) }),
			("visual/rewardStar", new[] { typeof(ProductProgressCompleteRewardStar) }),
			("visual/StoreEff", new[] { typeof(StorageEffInfo), typeof(Rigidbody) }),
			("visual/productProgressBar", new[] { typeof(ProductProgressBar) }),
			("Tutor/", new[] { typeof(TutorIcon) }),
			("interactiveEvents/", new[] { typeof(InteractiveEventItem) }),
			("environment/people", new[] { typeof(EnviromentMovingObjController), typeof(SimpleWalkAgentComponent) }),
			("environment/car", new[] { typeof(EnviromentMovingObjController), typeof(EnviromentCarInfo) }),
			("", new Type[0]),
		};

		static Prefabs ()
		{
			foreach (var e in _table) {
				Wiring.RunTimeTypes.UnionWith(e.components);
			}
			Wiring.RunTimeTypes.UnionWith(new[] { typeof(HostTable), typeof(GridObject), typeof(ItemData) });
			// Fill must skip these two fields; Shape below sets belongTo itself.
			Wiring.Unset<SimpleWalkAgentComponent>("m_pathManager");
			Wiring.Unset<SelectableItem>("belongTo");
		}

		public static UnityEngine.Object Build (string path)
		{
			// Any other path gives null, so this builder makes nothing for it.
			if (!path.StartsWith("prefabs/", StringComparison.Ordinal) && !path.StartsWith("particle/", StringComparison.Ordinal)) {
				return null;
			}
			string name = path.Substring(path.IndexOf('/') + 1);
			// The first matching prefix wins, so "items/table_" must come before "items/", and the
			// empty prefix at the end matches every name, so First never throws. Example:
			// "prefabs/items/chair_wood" gives name "items/chair_wood", which matches
			// "items/chair_"; "particle/smoke" gives "smoke", which matches only "" and gets no
			// components.
			Type[] components = _table.First(e => name.StartsWith(e.prefix, StringComparison.Ordinal)).components;
			// "items/chair_wood" becomes "chair_wood"; copies made of it get "(Clone)" appended,
			// which is the form Game.FindActive looks for.
			GameObject go = new GameObject(name.Substring(name.LastIndexOf('/') + 1));
			go.AddComponent<BoxCollider>();
			go.AddComponent<Renderer>();
			foreach (Type t in components) {
				go.AddComponent(t);
			}
			Wiring.Fill(go, 2, false);
			Shape(go);
			return go;
		}

		// The parts that the game's code finds by type under a prefab, beyond its serialized fields.
		private static void Shape (GameObject go)
		{
			// A furniture piece's selectable part belongs to the piece (what design mode selects).
			foreach (SelectableItem s in go.GetComponents<SelectableItem>()) {
				s.belongTo = go;
			}
			// Tables, counters and creators each get an attach point for what they hold and an
			// obstacle child with its own collider.
			if (go.GetComponent<Table>() != null || go.GetComponent<ProductCounter>() != null || go.GetComponent<ProductCreator>() != null) {
				Wiring.Child<AttachPoint>(go, "attachPoint");
				PathColliderAdapter obstacle = Wiring.Child<PathColliderAdapter>(go, "obstacle");
				obstacle.gameObject.AddComponent<BoxCollider>();
			}
			if (go.GetComponent<Chair>() != null) {
				Wiring.Child<EntrancePoint>(go, "entrancePoint");
			}
			if (go.GetComponent<HostTable>() != null) {
				// The host table's entrance stands one unit along its local -z.
				Wiring.Child<EntrancePoint>(go, "entrancePoint").transform.localPosition = new Vector3(0f, 0f, -1f);
			}
			ProductCreator creator = go.GetComponent<ProductCreator>();
			if (creator != null) {
				// Each creator gets the progress bar prefab loaded from
				// "prefabs/visual/productProgressBar".
				creator.p_productProgressBar = (ProductProgressBar)Resources.Load("prefabs/visual/productProgressBar", typeof(ProductProgressBar));
			}
			CoinsReward coin = go.GetComponent<CoinsReward>();
			if (coin != null) {
				// The name is the last path segment: "pcoins" is worth 1 and every other coin drop
				// 5; names that start with "garbages" pay as offline rewards and the rest as
				// online ones.
				coin.coinAmount = go.name == "pcoins" ? 1 : 5;
				coin.rewardType = go.name.StartsWith("garbages") ? RewardType.Offline : RewardType.Online;
			}
			EnviromentCarInfo car = go.GetComponent<EnviromentCarInfo>();
			if (car != null) {
				car.maxSpeed = 6f;
			}
			NormalNote note = go.GetComponent<NormalNote>();
			// Only a note whose tm_texts is empty gets the two text children, so texts it already
			// has are kept.
			if (note != null && note.tm_texts.Length == 0) {
				note.tm_texts = new[] { Wiring.Child<TextMesh>(go, "text0"), Wiring.Child<TextMesh>(go, "text1") };
			}
		}
	}
}
