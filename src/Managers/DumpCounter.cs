/*
 * Keeps two separate sequence counters that are matched by position. Each AddDumpState takes the
 * next dump number and can mark it for saving. Each IsNeedSaveReceivedState takes the next state
 * number and reports whether that same number was marked. For example, if dumps 1 and 3 were
 * marked, the first and third checks return true and the second returns false.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.Interfaces.Managers;

namespace Sydalin.DAM.Core.Managers
{
	public class DumpCounter: IStateSaver
	{
		private int _dumpCounter;
		private int _stateCounter;
		private List<int> _statesToSave;
		private object _syncObject = new object();

		public DumpCounter()
		{
			_statesToSave = new List<int>();
		}

		public void AddDumpState(bool isNeedSave = false)
		{
			int dumpNumber = System.Threading.Interlocked.Increment(ref _dumpCounter);

			if (isNeedSave)
			{
				lock (_syncObject)
				{
					// Records the number returned by the increment, so each add keeps its own
					// number.
					_statesToSave.Add(dumpNumber);
				}
			}
		}

		public bool IsNeedSaveReceivedState()
		{
			bool isNeedSave = false;
			// The increment is atomic, so concurrent callers each get a different number; the list
			// is read and changed only under the lock.
			int stateNumber = System.Threading.Interlocked.Increment(ref _stateCounter);
			lock (_syncObject)
			{
				if (_statesToSave.Contains(stateNumber))
				{
					// Removing the match means each marked number answers true just once.
					_statesToSave.Remove(stateNumber);
					isNeedSave = true;
				}
			}

			return isNeedSave;
		}
	}
}
