using System.Collections.Generic;

// An archetype's face settings: blinking, eye movement and the value of each face pose.
public class ExpressionData
{
	public bool BlinkingEnabled;

	public bool SaccadesEnabled;

	public float BlinkDuration;

	public int BlinkMinDelay;

	public int BlinkMaxDelay;

	public Dictionary<string, float> ExpressionValues = new Dictionary<string, float>();
}
