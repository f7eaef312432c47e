/*
 * Converts a serializable object to a byte array with BinaryFormatter and back. Either direction
 * logs any exception to the Unity console and returns null instead of throwing, so callers must
 * check for null.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class BinaryStorage
{
  public static byte[] ToBytes (object _Object)
  {
  	try
  	{
  	  MemoryStream _MemoryStream = new MemoryStream ();
  	  BinaryFormatter _BinaryFormatter = new BinaryFormatter ();
  	  _BinaryFormatter.Serialize (_MemoryStream, _Object);
  	  // ToArray copies the whole stream whatever its position, so no rewind is needed after
  	  // Serialize.
  	  return (_MemoryStream.ToArray ());
  	}
  	catch (Exception _Exception)
  	{
  	  Debug.LogError ("Exception caught in process: " + _Exception.ToString ());
  	}

  	// Error occured, return null
  	return null;
  }

  public static object FromBytes (byte[] bytes)
  {
  	try
  	{
  	  MemoryStream _MemoryStream = new MemoryStream (bytes);
  	  BinaryFormatter _BinaryFormatter = new BinaryFormatter ();
  	  return _BinaryFormatter.Deserialize(_MemoryStream);
  	}
  	catch (Exception _Exception)
  	{
  	  Debug.LogError ("Exception caught in process: " + _Exception.ToString ());
  	}

  	// Error occured, return null
  	return null;
  }
}
