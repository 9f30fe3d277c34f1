/*
 * Wraps a named system mutex with an acquired flag, an owning thread ID and a name, so callers can
 * record who holds it; each mutable field has its own lock object, and its getter and setter touch
 * it only under that lock.
 */
namespace EvbeTix
{
    using System;

	using System.Threading;
	using System.Reflection;

	[Obfuscation(Exclude=false,ApplyToMembers=true)]
	public class TaskMutex
	{
		private Mutex m_mutex;
		private bool m_acquired;
		private	int m_threadID;
		private string m_name;
		protected readonly object mutexLock = new object();
		protected readonly object acquiredlock = new object();
		protected readonly object threadIDLock = new object();

		public TaskMutex(string name)
		{
			m_name = name;
			// Passing false leaves the new mutex unowned; any mutex created with the same name
			// refers to the same system object.
			this.m_mutex = new Mutex(false, m_name);
		}

		public Mutex Mutex
		{
			get
			{
				Mutex mutex;
				lock(mutexLock){mutex = this.m_mutex;}
				return mutex;
			}
			set 
			{
				lock(mutexLock){this.m_mutex = value;}
			}
		}


		public bool Acquired
		{
			get
			{
				bool acquired;
				lock(acquiredlock){acquired = this.m_acquired;}
				return acquired;
			}
			set 
			{
				lock(acquiredlock){this.m_acquired = value;}
			}
		}


		public Int32 ThreadID
		{
			get 
			{
				Int32 iD;
				lock(threadIDLock){iD = this.m_threadID;}
				return iD;
			}
			set 
			{
				lock(threadIDLock){this.m_threadID = value;}
			}
		}

		/// <summary>
		/// No lock is needed here because the name is only assigned in the constructor.
		/// </summary>
		public string Name
		{
			get
			{
				return this.m_name;
			}
		}
	}
}
