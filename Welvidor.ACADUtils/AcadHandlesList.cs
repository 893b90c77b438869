/*
 * Stores entity handle strings as sorted keys, filled from a space-separated string or by Add, and
 * written back out space-separated; the byte values are unused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welvidor.ACADUtils
{
	public class AcadHandlesList
	{
		/// <summary>
		/// Keys are unique, so Add throws on a handle that is already present, including a repeat
		/// in the constructor's input string.
		/// </summary>
		private SortedList< string, byte > mHandles = new SortedList<string,byte>();

		public AcadHandlesList()
		{
		}

		public AcadHandlesList( string partHandles )
		{
			List<string> partHandlesList = new List<string>();
			// Splitting "1A  2B" on single spaces yields an empty entry between them, which the
			// filter drops.
			partHandlesList.AddRange( partHandles.Split( new char[] { ' ' } ).ToList<string>() );
			foreach( var handle in partHandlesList )
			{
				if( IsRealAcadHandle( handle ) )
				{
					Add( handle );
				}
			}
		}

		public IList<string> GetHandlesList()
		{
			// Returns the list's live key view, so later Add calls show up in it.
			return mHandles.Keys;
		}

		public string GetAcadHandlesString()
		{
			StringBuilder result = new StringBuilder();
			foreach( var handle in mHandles.Keys )
			{
				if( IsRealAcadHandle( handle ) )
				{
					if( result.Length > 0 )
					{
						result.Append( " " );
					}
					result.Append( handle );
				}
			}

			return result.ToString();
		}

		public int Count { get { return mHandles.Count; } }

		public bool Contains( string handle_str )
		{
			return mHandles.ContainsKey( handle_str );
		}

		public void Add( string handle_str )
		{
			mHandles.Add( handle_str, 0 );
		}

		private static bool IsRealAcadHandle( string handle_str )
		{
			// The 0 handle means nothing concrete, so it is treated like an empty string and ignored.
			return ! string.IsNullOrEmpty( handle_str ) && handle_str != "0" && handle_str != " ";
		}
	}
}
