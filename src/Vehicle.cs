using System.Collections.Generic;

// A vehicle's data: where its rider's hands and feet go.
public class Vehicle
{
	private readonly List<IKController.Target> ikTargets = new List<IKController.Target>();

	public List<IKController.Target> GetIKTargets()
	{
		return ikTargets;
	}
}
