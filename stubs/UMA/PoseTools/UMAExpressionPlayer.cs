// Stand-in for the avatar library's UMAExpressionPlayer: an avatar's expression player with its blink, eye and head settings.
namespace UMA.PoseTools
{
	public class UMAExpressionPlayer : ExpressionPlayer
	{
		public UMAExpressionSet expressionSet;

		public bool overrideMecanimNeck;

		public bool overrideMecanimHead;

		public bool overrideMecanimJaw;

		public bool overrideMecanimEyes;

		public bool enableBlinking;

		public float minBlinkDelay;

		public float maxBlinkDelay;

		public bool enableSaccades;
	}
}
