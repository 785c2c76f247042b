using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


    public class CookShader : MonoBehaviour
    {
        //当前所有材质的shader
        public List<Shader> _Shaders = new List<Shader>();
        public List<string> _ShaderStrs = new List<string>();
        bool isStart = false;

        private void OnEnable()
        {
            if (isStart)
                return;

            isStart = true;
            if (_Shaders.Count > 0)
                StartCoroutine(CookShaders());
        }

        public IEnumerator CookShaders()
        {
            //创建一个摄像机
            GameObject cam = new GameObject();
            cam.name = "tempCamera";
            Camera tmpCam = cam.AddComponent<Camera>();

            tmpCam.cullingMask = 1 << 1;
            tmpCam.depth = -5;
            tmpCam.clearFlags = CameraClearFlags.Depth;
            tmpCam.allowHDR = false;
            tmpCam.allowMSAA = false;
            tmpCam.useOcclusionCulling = false;

            Material mat = new Material(_Shaders[0]);
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.layer = 1;
            cube.transform.parent = tmpCam.transform;
            cube.transform.localPosition = Vector3.zero;
            cube.transform.localPosition = new Vector3(cube.transform.localPosition.x, cube.transform.localPosition.y, cube.transform.localPosition.z + 4);

            var render = cube.GetComponent<Renderer>();

            for (int i = 0; i < _Shaders.Count; i++)
            {
                if (_Shaders[i] != null)
                {
                    //一个一个绘制需要的shader
                    mat.shader = _Shaders[i];
                    render.material = mat;

                    yield return null;
#if UNITY_EDITOR
                    Debug.Log("预热shader:" + _Shaders[i].name);
#endif

                }
            }

            //释放资源
            Destroy(mat);
            Destroy(cube);
            Destroy(cam);

            yield return null;
        }
    }
