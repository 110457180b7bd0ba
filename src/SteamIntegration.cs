using Steamworks;
using UnityEngine;

public class SteamIntegration : MonoBehaviour
{
    private const uint SteamAppId = 0; // Steam app id placeholder

    // Start is called before the first frame update
    void Start()
    {
        try{
            // Must run before any other Steamworks call; RunCallbacks in Update relies on it.
            Steamworks.SteamClient.Init(SteamAppId, true);
        }catch(System.Exception){
            throw;
        }
    }

    void PrintName(){
        Debug.Log(Steamworks.SteamClient.Name);
    }

    // Update is called once per frame
    void Update()
    {
        // Steam callbacks are only delivered while this runs every frame.
        Steamworks.SteamClient.RunCallbacks();
    }

    void OnApplicationQuit() {
        SteamClient.Shutdown();
    }
}
