// Stand-in for UnityEngine: placeholder until the engine files land.
namespace UnityEngine { }
