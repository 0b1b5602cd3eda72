/*
 * Holds the codes used to tag multiplayer messages. Destinations are single characters (all,
 * server, client). Message kinds are two-letter strings for host migration, acknowledgements,
 * RPCs, scene loading, prefab spawn and destroy, and behaviour updates. The fields are static but
 * not readonly, so any assignment elsewhere changes them for every user.
 */
using UnityEngine;


public static class MultiplayerMessageTools {

    //Default destinations for messages
    public static char DEST_ALL = 'A';
    public static char DEST_SERVER = 'S';
    public static char DEST_CLIENT = 'C';

    //Message codes
    public static string MESSAGE_MIGRATE_HOST = "MH";
    public static string MESSAGE_BEHAVIOR_ACK = "BA";
    public static string GENERAL_RPC = "CR";
    public static string TO_ALL_RPC = "AR";
    public static string MESSAGE_LOAD_SCENE = "LS";


    //Messages for updating clients
    public static string INIT_PREFAB_SERVERAUTH = "SP";
    public static string INIT_PREFAB_CUSTOMSPAWN = "CS";
    public static string INIT_PREFAB_CUSTOMDESTROY = "CD";
	public static string SERVER_BEHAVIORUPDATE = "SB";

    public static string TO_CLIENT_RPC = "CR";


    //message for AckLoadScene
    public static string MESSAGE_ACK_LOADSCENE = "LA";

	public static string AUTH_CLIENT_BEHAVIORUPDATE = "CB";

	public static string TO_SERVER_RPC = "SR";
	
	public static string MESSAGE_DEVZYMA = "DZ";

}
