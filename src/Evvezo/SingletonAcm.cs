using RenbeVik.GMConsole;
using UnityEngine;

namespace Evvezo
{
    /// <summary>
    /// The content SDK's name for the MonoBehaviour singleton: found from both Evvezo.ACM and
    /// Evvezo.Acm.
    /// </summary>
    public class SingletonAcm<T> : SingletonMono<T> where T : MonoBehaviour
    {
    }
}
