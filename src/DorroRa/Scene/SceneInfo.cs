/*
 * Serializable record pairing a scene name string with a GameObject reference.
 */
using System;

using UnityEngine;

namespace DorroRa.Scene
{
	[Serializable]
	public class SceneInfo
	{
		public string sceneName;
		public GameObject sceneHandler;	
	}
}//endnamespace
