// Stand-in for the NGUI plug-in: UIGrid. src/ sets none of its layout settings and only asks it to
// Reposition, which here leaves the children where they are.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public void Reposition() { }
}
