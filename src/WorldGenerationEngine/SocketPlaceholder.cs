using System.Collections.Generic;

namespace WorldGenerationEngine
{
    // Placeholder until Socket.cs enters the build with the world generator: only what the node
    // tool's files (XUtils, SocketGridNode) name. Delete this file when Socket.cs compiles.
    public class Socket
    {
        public static List<Vector2i> NeighborsEightWay = new List<Vector2i>
        {
            new Vector2i(0, 1),
            new Vector2i(1, 1),
            new Vector2i(1, 0),
            new Vector2i(1, -1),
            new Vector2i(0, -1),
            new Vector2i(-1, -1),
            new Vector2i(-1, 0),
            new Vector2i(-1, 1)
        };
    }
}
