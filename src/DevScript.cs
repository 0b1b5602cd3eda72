/*
 * Lazily created singleton with developer actions: one toggles a LordeNorAI component on locally
 * authoritative Player-tagged objects, another serializes fixed values and broadcasts them through
 * MultiplayerController.
 */
using UnityEngine;

public class DevScript {


    private DevScript() {
        
    }

    private static DevScript _instance = null;

    public static DevScript Instance {
        get {
            if (_instance == null) {
                // The private constructor makes this getter the only way to obtain an instance.
                _instance = new DevScript();
            }
            return _instance;
        }
    }

    // Public functions

    public void LorvirenDevScript() {
        // Scans all active scene objects, so cost grows with scene size.
        GameObject[] players = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject player in players) {
            if (player.CompareTag("Player")
                && player.GetComponent<LordeNorNetworkIdentity>().isLocalPlayerAuthority) {

                // Acts as a toggle: add if absent, otherwise remove it.
                if (player.GetComponent<LordeNorAI>() == null) {
                    player.AddComponent<LordeNorAI>();
                }
                else {
                    Object.Destroy(player.GetComponent<LordeNorAI>());
                }
            }
        }
    }

    public void LorvirenDevScriptSend() {
        UnitySerializer serializer = new UnitySerializer();
        // Values are written sequentially, so a reader must take int, float, Vector2, bool in this
        // order.
        serializer.Serialize(1);
        serializer.Serialize(0.02342343f);
        serializer.Serialize(new Vector2(-1.0234f, 0.03453f));
        serializer.Serialize(true);
        byte[] message = serializer.ByteArray;
        MultiplayerController.Instance.SendMessageToAllReady(true, message);

    }

    public void LorvirenDevScriptRecieve(byte[] message) {


    }
}
