/*
 * Declares an empty File class inside the LegacySystem.IO namespace.
 */
namespace LegacySystem.IO {
using LegacySystem;
using UnityEngine;

public class File
{
}
}
