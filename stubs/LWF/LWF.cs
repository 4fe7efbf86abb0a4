// Stand-in for LWF (a Flash animation renderer, not served by any registry): only the members the game calls.
// It plays a movie with no frames: the first frame after Load raises "waitButton"; the frame after
// GotoAndPlayMovie("_root", "_end") raises "finishAnimation".
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
	public class Movie { }
	public class Button { }
	public delegate void EventHandler(Movie movie, Button button);

	public class LWFObject : MonoBehaviour
	{
		Dictionary<string, List<EventHandler>> handlers = new Dictionary<string, List<EventHandler>>();
		Movie root = new Movie();
		bool loaded, waitRaised;
		int endFrame = -1;

		public bool Load(string path, string texturePrefix)
		{
			loaded = true;
			waitRaised = false;
			endFrame = -1;
			return true;
		}

		public void SetEventHandler(string eventName, EventHandler handler)
		{
			List<EventHandler> list;
			if (!handlers.TryGetValue(eventName, out list)) handlers[eventName] = list = new List<EventHandler>();
			list.Add(handler);
		}

		public void GotoAndPlayMovie(string instanceName, string label, bool immortal = false)
		{
			if (instanceName == "_root" && label == "_end") endFrame = Time.frameCount;
		}

		void Update()
		{
			if (!loaded) return;
			if (!waitRaised) { waitRaised = true; Raise("waitButton"); }
			else if (endFrame >= 0 && Time.frameCount > endFrame) { endFrame = -1; Raise("finishAnimation"); }
		}

		void Raise(string eventName)
		{
			List<EventHandler> list;
			if (!handlers.TryGetValue(eventName, out list)) return;
			foreach (EventHandler h in list.ToArray()) h(root, null);
		}
	}
}
