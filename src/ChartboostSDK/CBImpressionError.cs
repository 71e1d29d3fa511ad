/*
 * Lists the reasons an impression error can carry, each member mapped to a fixed integer counted
 * from zero.
 */
using UnityEngine;
using System;

namespace ChartboostSDK
{
		#region CBImpressionError enum
		// Enum describing reasons for CBImpression Errors
		public enum CBImpressionError
		{
			Internal = 0,
			InternetUnavailable,
			TooManyConnections,
			WrongOrientation,
			FirstSessionInterstitialsDisabled,
			NetworkFailure,
			NoAdFound,
			/// <summary>
			/// The explicit 8 leaves 7 without a name, so NoHostActivity and UserCancellation
			/// follow as 9 and 10.
			/// </summary>
			ImpressionAlreadyVisible = 8,
			NoHostActivity,
			UserCancellation
		}
		#endregion
}
