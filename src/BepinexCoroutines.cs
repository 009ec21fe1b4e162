using System.Collections;
using UnityEngine;

namespace HK_Alvevan
{
    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours, on an object of its own kept across
    /// scenes.
    /// </summary>
    class BepinexCoroutines : MonoBehaviour
    {
        static BepinexCoroutines instance;

        public static BepinexCoroutines Instance
        {
            get
            {
                if (!instance)
                {
                    var host = new GameObject("BepinexCoroutines");
                    DontDestroyOnLoad(host);
                    instance = host.AddComponent<BepinexCoroutines>();
                }
                return instance;
            }
        }

        public void StartRoutine(IEnumerator routine)
        {
            StartCoroutine(routine);
        }
    }
}
