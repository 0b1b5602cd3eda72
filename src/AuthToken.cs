/*
 * Plain data holder of four public token fields with no behavior.
 */
using UnityEngine;

public class AuthToken
{
	public string access_token;
	public string token_type;
	public int expires_in;
	public string id_token;
}
