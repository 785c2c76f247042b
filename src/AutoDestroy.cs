/*
 * Destroys its own GameObject delayTime seconds after each enable, through Invoke.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float delayTime;
    void OnEnable()
    {
        // 启动延迟销毁
        Invoke("Destroy", delayTime);
    }

    void Destroy()
    {
        // 销毁自身
        Destroy(gameObject);
    }
}
