/*
 * Serializable reorderable array of AITransition entries, adding no members of its own.
 */
using UnityEngine;
using System;

namespace MoreMountains.Tools
{
	[Serializable]
	public class AITransitionsList : ReorderableArray<AITransition>
	{
	}
}
