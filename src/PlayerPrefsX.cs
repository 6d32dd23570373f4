/*
 * Stores booleans in PlayerPrefs as 1 or 0; only a stored 1 reads true, and a default covers
 * missing keys.
 */
using UnityEngine;

public class PlayerPrefsX : MonoBehaviour
{
	
	public static void SetBool( string name, bool value )
	{
		PlayerPrefs.SetInt( name, value ? 1 : 0 );
	}
	public static bool GetBool( string name )
	{
		return PlayerPrefs.GetInt( name ) == 1 ? true : false;
	}
	public static bool GetBool( string name, bool defaultValue )
	{
		if( PlayerPrefs.HasKey( name ) ) return GetBool( name );
		return defaultValue;
	}

}
