/*
 * Static coin and gem save and load calls, taking no arguments and returning nothing.
 */
using UnityEngine;

public static class Save
{
    public static void SaveCoins() 
    {
    }
    public static void LoadCoins() 
    {
    }

    public static void SaveGems() 
    {
    }
    public static void LoadGems() 
    {
    }
}
