// Stand-in for BepInEx, the mod loader that finds plug-ins and adds them to the game as Unity components.
using System;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Ignores its arguments, whereas BepInEx keeps them as GUID, Name and Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }
}
