// Stands in for the two imported packages that the scripts name in a `using` and call nothing of:
// TextMesh Pro and a Socket.IO asset. Compiled into the scripts' project, where an empty namespace
// satisfies the `using`.
namespace TMPro
{
}

namespace Firesplash.GameDevAssets.SocketIOPlus
{
}
