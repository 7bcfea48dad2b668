// Namespaces the scripts import (TileLogic.cs, MapGenerator.cs) that hold no types of their own.
namespace States { }
namespace Data { }
namespace Core { }
