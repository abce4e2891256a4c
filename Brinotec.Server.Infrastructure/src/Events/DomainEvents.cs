/*
 * Raise first sends an event to every IEventHandler<T> that the Ninject kernel in Container
 * resolves, then to each callback registered on the calling thread whose delegate is an Action<T>.
 * Callbacks live in a per-thread list, so ClearCallbacks only empties the list of the thread that
 * calls it.
 */
using System;
using System.Collections.Generic;
using Ninject;

namespace Brinotec.Infrastructure.Events
{
	public class AbstractEventHandler<TDomainEvent> : IEventHandler<TDomainEvent> where TDomainEvent : IDomainEvent
	{
		public void Handle(TDomainEvent args) { }
	}

	public static class DomainEvents
	{
		/// <summary>
		/// ThreadStatic leaves the list null on every thread until that thread's first Register
		/// call creates it.
		/// </summary>
		[ThreadStatic]
		private static List<Delegate> actions;

		public static IKernel Container { get; set; }

		public static void Register<T>(Action<T> callback) where T : IDomainEvent
		{
			if (actions == null){
				actions = new List<Delegate>();
			} 
			actions.Add(callback);
		}
		public static void ClearCallbacks() {
			actions = null;
		}

		public static void Raise<T>(T args) where T : IDomainEvent
		{
			if (Container != null)
			{
				var handlers = Container.GetAll<IEventHandler<T>>();
				foreach (var handler in handlers)
				{
					handler.Handle(args);
				}
			}

			if (actions != null)
				foreach (var action in actions)
				{
					if (action is Action<T>)
						((Action<T>)action)(args);
				}
		}
	}
}
