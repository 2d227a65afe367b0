/*
 * Builds a zombie's body as a UMA character and keeps its view and ragdoll state in step with
 * UMA's build callbacks. Init resolves an archetype from the entity class, or picks a random one
 * with the entity's own random source when the name resolves to nothing, and createModel then
 * generates an avatar from that archetype's DNA and a male or female race. When UMA raises the
 * created event, onCharacterCreated adds ragdoll colliders and the avatar controller, refreshes
 * the view and subscribes onCharacterUpdated. That handler repeats the view and death check and
 * then unsubscribes itself. The archetype must be set before createModel runs.
 */
using System;
using UnityEngine;
using UMA;
using UMA.PoseTools;
using Random = UnityEngine.Random;

public class EModelZombieUMA : EModelStandard {
	public const int MAX_LAYERS = 4;

	/// <summary>
	/// Filled by GenerateOneUMA from the new avatar and read by the callbacks and setupExpressions
	/// afterwards.
	/// </summary>
	public UMAData umaData;
	public UnityEngine.RuntimeAnimatorController animationController = null;
	public float atlasResolutionScale;
	private const string raceNameMale = "HumanMale";
	private const string raceNameFemale = "HumanFemale";
	private Transform model;
	private Transform umaPreviewModel;
	public UMAData UMA_Data;
	private bool bUMAUpdatePending;
	private int lastScreenWidth;
	private bool wasFullscreen;
	private bool hadFocus = true;
	private Archetype archetype;
	private Color zombieSkinTint = Color.white;
	private Color zombieEyeTint = Color.white;

	public void Awake() {
		lastScreenWidth = Screen.width;
		wasFullscreen = Screen.fullScreen;
		// Passes the game's dedicated-server flag on to the shared UMA generator before any model
		// is generated.
		UMAGenerator.Instance.IsDedicatedServer = GameManager.IsDedicatedServer;
	}

	public override void Init(World _world, Entity _entity) {
		entity = _entity;
		ragdollChance = EntityClass.list[entity.entityClass].RagdollOnDeathChance;
		bHasRagdoll = EntityClass.list[entity.entityClass].HasRagdoll;

		string archetypeName = EntityClass.list[entity.entityClass].ArchetypeName;
		archetype = Archetypes.Instance.GetArchetype(archetypeName);
		if (archetype == null)
		{
			var names = Archetypes.Instance.GetArchetypeNames();
			archetype = Archetypes.Instance.GetArchetype(names[_entity.rand.RandomRange(0, names.Count)]);
		}
		IsFPV = false;
		modelTransformParent = transform.Find("Graphics/Model");
		createModel(_world, EntityClass.list[entity.entityClass]);
		// createModel returns early without a parent, so the view is switched only when a model
		// was actually built.
		if (modelTransformParent != null)
		{
			SwitchModelAndView(false, archetype.IsMale);
		}
	}

	protected override void createModel(World _world, EntityClass _ec) {
		if (modelTransformParent == null) {
			return;
		}
		// The entity class's mesh is cleared because the body below is generated by UMA.
		_ec.mesh = null;
		Transform model = GenerateOneUMA(_ec);
		model.parent = modelTransformParent;
		// A male archetype, for example, yields "zombie_maleRagdoll", which is also stored as
		// modelName.
		model.name = "zombie_" + (archetype.IsMale ? "male" : "female") + "Ragdoll";
		model.localPosition = Vector3.zero;
		model.localEulerAngles = Vector3.zero;
		model.gameObject.SetActive(true);
		model.tag = "E_BP_Body";
		modelName = model.name;
		bUMAUpdatePending = true;
		model.gameObject.AddComponent<AnimationEventBridge>();
	}

	protected Transform GenerateOneUMA(EntityClass _ec)
	{
		GameObject newModel = new GameObject("Generated Character");

		UMADynamicAvatar avatar = newModel.AddComponent<UMADynamicAvatar>();
		avatar.Initialize();
		umaData = avatar.umaData;
		avatar.umaGenerator = UMAGenerator.Instance;
		umaData.umaGenerator = UMAGenerator.Instance;

		var recipe = avatar.umaData.umaRecipe;
		// DNA and race go into the recipe before BuildUMA adds the archetype's slots and overlays.
		recipe.AddDna(archetype.Dna);
		if (archetype.IsMale)
		{
			recipe.SetRace(RaceLibrary.Instance.GetRace(raceNameMale));
		}
		else
		{
			recipe.SetRace(RaceLibrary.Instance.GetRace(raceNameFemale));
		}

		BuildUMA();

		avatar.animationController = UMAGenerator.Instance.zombieController;
		// The created handler is attached before UpdateNewRace starts the build, so the event
		// cannot be missed.
		umaData.OnCharacterCreated += onCharacterCreated;
		avatar.UpdateNewRace(true);
		return newModel.transform;
	}

	public void BuildUMA()
	{
		if (archetype != null)
		{
			Archetypes.BuildUMA(archetype, umaData, SlotLibrary.Instance, OverlayLibrary.Instance, entity, "", false, false, Color.clear, Color.clear, Color.clear, null);
		}
	}

	public void onCharacterUpdated(UMAData _umaData)
	{
		// Death is sampled before switching the view; the later didRagdoll check keeps an entity
		// that has already ragdolled from doing it twice.
		bool isDead = didRagdoll || entity.IsDead();
		if (modelTransformParent != null)
		{
			SwitchModelAndView(false, archetype.IsMale);
		}
		if (isDead && !didRagdoll)
		{
			DoRagdoll(DamageResponse.New(true), 999999f);
		}
		// Detaches after one run, so each created event leads to at most one update handling.
		umaData.OnCharacterUpdated -= onCharacterUpdated;
	}

	public void onCharacterCreated(UMAData _umaData)
	{
		SetupUMABodyColliders(_umaData.umaRoot.transform);
		createAvatarController(EntityClass.list[entity.entityClass]);
		bool isDead = didRagdoll || entity.IsDead();
		if (modelTransformParent != null)
		{
			SwitchModelAndView(false, archetype.IsMale);
		}
		if (isDead && !didRagdoll)
		{
			DoRagdoll(DamageResponse.New(true), 999999f);
		}
		(entity as EntityAlive).inventory.ForceHoldingItemUpdate();
		// Keeps the renderer updating while off screen, so the zombie still animates when no
		// camera sees it.
		umaData.myRenderer.updateWhenOffscreen = true;
		umaData.OnCharacterUpdated += onCharacterUpdated;
	}

	private void SetupUMABodyColliders(Transform bodyRoot) {
		Transform entityTransform = entity.transform;
		// The "Position" bone becomes the biped root that the ragdoll components hang from; the
		// asset is unloaded once they are added.
		Transform hip = bodyRoot.FindInChilds("Position");
		hip.tag = "E_BP_BipedRoot";
		RagdollAsset asset = Resources.Load<RagdollAsset>("UMA/HumanRagdoll");
		if (asset != null) {
			asset.AddRagdollComponents(hip);
			Resources.UnloadAsset(asset);
		}
	}

	private void setupExpressions()
	{
		if (umaData.animator != null)
		{

			if (umaData.GetSlot(0) == null)
			{
				return;
			}

			// Any existing player is reset and destroyed immediately, so every call configures a
			// fresh component.
			UMAExpressionPlayer expressionPlayer = umaData.animator.gameObject.GetComponent<UMAExpressionPlayer>();
			if (expressionPlayer != null)
			{
				expressionPlayer.Reset();
				UnityEngine.Object.DestroyImmediate(expressionPlayer);
			}
			if (expressionPlayer == null)
			{
				expressionPlayer = umaData.animator.gameObject.AddComponent<UMAExpressionPlayer>();
			}
			expressionPlayer.overrideMecanimNeck = true;
			expressionPlayer.overrideMecanimHead = true;
			expressionPlayer.overrideMecanimJaw = true;
			expressionPlayer.overrideMecanimEyes = true;
			expressionPlayer.enableBlinking = archetype.ExpressionData.BlinkingEnabled;
			expressionPlayer.minBlinkDelay = archetype.ExpressionData.BlinkMinDelay;
			expressionPlayer.maxBlinkDelay = archetype.ExpressionData.BlinkMaxDelay;
			expressionPlayer.enableSaccades = archetype.ExpressionData.SaccadesEnabled;
			float[] expValues = expressionPlayer.Values;
			for (int i = 0; i < ExpressionPlayer.PoseNames.Length; i++)
			{
				string name = ExpressionPlayer.PoseNames[i];
				// Only poses that are still zero take the archetype's value. A pose at 0 with an
				// archetype value of 0.4 becomes 0.4, while a nonzero pose is kept.
				if (archetype.ExpressionData.ExpressionValues.ContainsKey(name) && expValues[i] == 0)
				{
					expValues[i] = archetype.ExpressionData.ExpressionValues[name];
				}
			}
			// The edited copy is written back so that the player receives the new values.
			expressionPlayer.Values = expValues;

			if (expressionPlayer != null)
			{
				// The expression set follows the archetype's sex and is only assigned when the
				// generator provides one.
				if (archetype.IsMale)
				{
					if (UMAGeneratorBuiltin.Instance.MaleExpressionSet != null)
					{
						expressionPlayer.expressionSet = UMAGeneratorBuiltin.Instance.MaleExpressionSet;
					}
				}
				else
				{
					if (UMAGeneratorBuiltin.Instance.FemaleExpressionSet != null)
					{
						expressionPlayer.expressionSet = UMAGeneratorBuiltin.Instance.FemaleExpressionSet;
					}
				}
			}
		}
	}
}
