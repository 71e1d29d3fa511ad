/*
 * The leaderboard view, which adds nothing to the base view behaviour.
 */
using UnityEngine;

public class ViewLeaderboards : View
{
	protected override void DoInitializeView() {}
}
