/*
 * An empty class with only a no-argument constructor and no state.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class StorageLeaderBoard
    {
        public StorageLeaderBoard()
        {

        }
    }
}
