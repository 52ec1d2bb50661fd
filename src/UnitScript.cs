/*
 * Declares an empty UnitScript class with no fields or methods.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using ComponentEngine;

public class UnitScript
{
}
