using UnityEngine;
using System;

static public class Crypto
{	
	// la signature est ajoutée à la fin du tableau source
	static byte[] signup = new byte[]{ (byte)204, (byte)222, (byte) 32, (byte) 19};
	
	private static void swap(byte[] buffer)
	{
		int length = buffer.Length;
		int halflen = length/2;
		
		// Swaps odd indices below half the length with their mirror. For length 24: 1↔23, 3↔21 …
		// 11↔13. The pairs are disjoint, so a second call undoes it.
		for(int i = 1; i < halflen; i += 2) {
			int rev = (length-i);
			byte cache = buffer[i];
			byte cache_rev = buffer[rev];
			buffer[i] = cache_rev;
			buffer[rev] = cache;
		}
	}
	
	public static byte[] encrypt(byte[] input)
	{
		int length = input.Length;
		
		// inclure la signature
		byte[] array = new byte[length+4];
		input.CopyTo(array,0);
		array[length+0] = signup[0];
		array[length+1] = signup[1];
		array[length+2] = signup[2];
		array[length+3] = signup[3];
		length += 4;
		
		// génère un tableau aléatoire de longueur double de celui d'entrée
		byte[] randarray = new byte[length*2];
		System.Random rnd = new System.Random();
		rnd.NextBytes(randarray);
		
		// Each byte becomes three: coded value, rand0, rand1. Output is 3×(n+4) bytes.
		byte[] output = new byte[length*3];
			
		//stocke le code
		for(int i = 0; i < length; ++i)
		{
			int rand0 = randarray[i*2];
			int rand1 = randarray[i*2+1];
			int character = array[i]; // valeur du caractère a faire disparaître
			// '+' binds before '&'. Byte 10 with rand0 200 and rand1 50 gives (10+150)&0xff = 160.
			int cpc = character + (rand0-rand1) & 0xff;
			output[i*3] = (byte)cpc;
			output[i*3+1] = (byte)rand0;
			output[i*3+2] = (byte)rand1;
		}

		swap(output);
		
		return output;
	}
	
	public static byte[] decrypt(byte[] input)
	{
		// Swaps the caller's array in place.
		swap(input);
		
		int length = input.Length/3;
		byte[] source = new byte[length];

		for(int i = 0; i < length; ++i) {
			int cpc = input[i*3];
			int rand0 = input[i*3+1];
			int rand1 = input[i*3+2];
			
			// Reverses the encoding: (160-150)&0xff = 10.
			int number = cpc - (rand0-rand1) & 0xff; // fonction de décodage avec les paramètres
			source[i] = (byte)number;
		}
		
		length -= 4; // supprime la signature
		if (	source[length+0] == signup[0]
			&&	source[length+1] == signup[1]
			&&	source[length+2] == signup[2]
			&&	source[length+3] == signup[3])
		{
			byte[] output;
			output = new byte[length];
			System.Array.Copy(source,output,length);
			return output;
		}
		
		return null;
	}
}
