// Stand-in for the engine's UnityEngine.Transform: local position, rotation and scale in a
// parent/child hierarchy; world values are composed from the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;

		private readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;

		public Quaternion localRotation = Quaternion.identity;

		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public void SetParent(Transform _parent, bool _worldPositionStays = true)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = _parent;
			if (_parent != null)
			{
				_parent.children.Add(this);
			}
			// Only position and rotation are kept here, while Unity also adjusts localScale so the
			// world scale stays the same.
			if (_worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int _index)
		{
			return children[_index];
		}

		public Transform Find(string _path)
		{
			Transform current = this;
			foreach (string part in _path.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		internal void RemoveChild(Transform _child)
		{
			children.Remove(_child);
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 _point)
		{
			Vector3 p = localRotation * Vector3.Scale(localScale, _point) + localPosition;
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 _point)
		{
			Vector3 p = parentTransform == null ? _point : parentTransform.InverseTransformPoint(_point);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		public void RotateAround(Vector3 _point, Vector3 _axis, float _angle)
		{
			Quaternion q = Quaternion.AngleAxis(_angle, _axis);
			position = _point + q * (position - _point);
			rotation = q * rotation;
		}

		public void LookAt(Transform _target)
		{
			Vector3 forward = _target.position - position;
			if (forward != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(forward);
			}
		}
	}
}
