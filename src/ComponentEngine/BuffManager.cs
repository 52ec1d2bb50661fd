/*
 * Declares a BuffManager class that has no members and holds no state.
 */
using UnityEngine;

namespace ComponentEngine
{
	public class BuffManager
	{
	}
}
