namespace MelriNor
{
	/// <summary>
	/// A mutable pair. It is a class so that callers can test it against null and reuse one instance
	/// through Initialize.
	/// </summary>
	public class Tuple<T1, T2>
	{
		public T1 first;
		public T2 second;

		public Tuple(T1 first, T2 second)
		{
			Initialize(first, second);
		}

		public Tuple<T1, T2> Initialize(T1 first, T2 second)
		{
			this.first = first;
			this.second = second;
			return this;
		}
	}
}
