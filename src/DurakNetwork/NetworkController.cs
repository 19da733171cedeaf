using System;
using UnityEngine;

namespace DurakNetwork
{
    /// <summary>
    /// The connection to the game's server (being written).
    /// </summary>
    public class NetworkController : MonoBehaviour
    {
        public static void Send(Enum command, object data = null)
        {
        }
    }
}
