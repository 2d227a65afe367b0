// Stand-in for the avatar library's UMAGeneratorBuiltin: builds the queued avatars each frame and raises their events.
using System.Collections.Generic;
using UnityEngine;
using UMA.PoseTools;

namespace UMA
{
	public class UMAGeneratorBuiltin : UMAGeneratorBase
	{
		public static UMAGeneratorBuiltin Instance;

		public RuntimeAnimatorController suvivorController;

		public UMAExpressionSet MaleExpressionSet;

		public UMAExpressionSet FemaleExpressionSet;

		private readonly List<UMAData> dirtyList = new List<UMAData>();

		protected virtual void Awake()
		{
			Instance = this;
		}

		public override void addDirtyUMA(UMAData _umaData)
		{
			if (!dirtyList.Contains(_umaData))
			{
				dirtyList.Add(_umaData);
			}
		}

		public void Update()
		{
			OnDirtyUpdate();
		}

		public void OnDirtyUpdate()
		{
			UMAData[] batch = dirtyList.ToArray();
			dirtyList.Clear();
			foreach (UMAData umaData in batch)
			{
				if (umaData != null)
				{
					build(umaData);
				}
			}
		}

		// The first build adds a root bone (Root/Global/Position), an animator and a renderer; each build gives a blank mesh.
		private void build(UMAData _umaData)
		{
			bool created = _umaData.umaRoot == null;
			if (created)
			{
				_umaData.umaRoot = new GameObject("Root");
				_umaData.umaRoot.transform.SetParent(_umaData.transform, false);
				GameObject global = new GameObject("Global");
				global.transform.SetParent(_umaData.umaRoot.transform, false);
				new GameObject("Position").transform.SetParent(global.transform, false);
				_umaData.animator = _umaData.gameObject.AddComponent<Animator>();
				_umaData.myRenderer = _umaData.umaRoot.AddComponent<SkinnedMeshRenderer>();
			}
			UMADynamicAvatar avatar = _umaData.GetComponent<UMADynamicAvatar>();
			if (avatar != null)
			{
				_umaData.animator.runtimeAnimatorController = avatar.animationController;
			}
			_umaData.myRenderer.sharedMesh = new Mesh();
			_umaData.FireUpdatedEvent(created);
		}
	}
}
