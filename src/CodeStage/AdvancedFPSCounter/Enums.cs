/*
 * Enumerations for an FPS counter: severity levels of a reading, how the counter runs, and screen
 * corners or edges where labels anchor.
 */
namespace CodeStage.AdvancedFPSCounter
{
		public enum FPSLevel : byte
		{
				Normal = 0,
				Warning = 1,
				Critical = 2,
		}

		public enum OperationMode : byte
		{
				Disabled = 0,
				Background = 1,
				Normal = 2,
		}
}

namespace CodeStage.AdvancedFPSCounter.Labels
{
		public enum LabelAnchor : byte
		{
				UpperLeft = 0,
				UpperRight = 1,
				LowerLeft = 2,
				LowerRight = 3,
				UpperCenter = 4,
				LowerCenter = 5,
		}
}
