/*
 * Plain world object for walkable regions, with no behaviour of its own.
 */
using Newtonsoft.Json;
using UnityEngine;

public class WalkArea : WorldObject
{
  
}
