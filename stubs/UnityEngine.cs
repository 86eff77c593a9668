// Stand-in for the Unity engine, which no package registry serves. Node2D.cs and AStar.cs import
// UnityEngine but use none of its members, so an empty namespace lets the library build outside
// Unity. Inside a Unity project, leave this file out: the engine supplies the namespace.
namespace UnityEngine { }
