using UnityEngine;

/// <summary>
/// The shining colour effect on the title of a top-quality card; callers only switch it on and
/// off.
/// </summary>
public class NovaShiningColor : MonoBehaviour
{
}
