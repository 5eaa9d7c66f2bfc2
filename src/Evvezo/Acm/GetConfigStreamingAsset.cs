/*
 * A Unity component with one public GetConfigEditor method, whose body is empty.
 */
using Evvezo.ACM;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Evvezo.ACM
{
public class GetConfigStreamingAsset :  MonoBehaviour
{
    public void GetConfigEditor()
    {
    }
 
}
}
