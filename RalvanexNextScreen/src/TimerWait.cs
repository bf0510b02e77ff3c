using System;

namespace Ralvanex.NextScreen
{
	public class TimerWait
	{
		private int waitTick;
		private int endTick;
		private int startTick;

		// コンストラクタ
		public TimerWait()
		{
		}

		public bool IsWaitting()
		{
			// TickCount wraps after about 24.9 days, and endTick with it; the difference of the two
			// stays right across the wrap, where comparing them would not.
			if(unchecked(this.endTick - Environment.TickCount) > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public int WaitTick
		{
			get {return this.waitTick;}
			set 
			{ 
				waitTick = value;
				this.startTick = Environment.TickCount;
				// Setting WaitTick restarts the wait from now; for example 100 set at tick 5000
				// waits until tick 5100.
				this.endTick = this.startTick + this.waitTick;
			}
		}

		public int StartTick
		{
			get {return this.startTick;}
		}

		public int EndTick
		{
			get {return this.endTick;}
		}

		public int CurrentTick
		{
			get {return Environment.TickCount;}
		}
	}
}
