// The start: does the part of Unity's player that this project needs and no more. Unity loads scene "Init",
// which holds EvroVan.Manager.GameManager; scenes are not written here, so this boots the Unity stand-in,
// puts a GameManager on a new GameObject and runs the player loop until the game quits or is stopped.
using EvroVan.Manager;
using UnityEngine;

Engine.Reset();
new GameObject("GameManager").AddComponent<GameManager>();
Engine.Run();
