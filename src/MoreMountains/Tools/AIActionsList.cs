/*
 * Serializable reorderable array of AIAction entries, adding no members of its own.
 */
using UnityEngine;
using System;

namespace MoreMountains.Tools
{
	[Serializable]
	public class AIActionsList : ReorderableArray<AIAction>
	{
	}
}
