using UnityEngine;
using System;

namespace Catalogue
{
	/****************************************************************\
	 * Class class catalogue
	 *
	 * Define the description of thee whold catalogue
	 */
	[System.Serializable()]
	public class Catalogue
	{
		public string				version;
		public Good[]				goods;
		public DescriptionTranslation[]	translations;
	}
	
	/****************************************************************\
	 * Class DescriptionTranslation
	 *
	 * associate a language to a description for goods
	 */
	[System.Serializable()]
	public class DescriptionTranslation
	{
		public SystemLanguage	language;
		public GoodDescription[] descriptions;
	}
	
	/****************************************************************\
	 * Class GoodDescription
	 *
	 * Associate a product code and a title and a description for
	 * this code
	 */
	[System.Serializable()]
	public class GoodDescription
	{
		public string	productcode;
		public string	name;
		public string	description;
	}

	/****************************************************************\
	 * Class Good
	 *
	 * Class to define an object for sell
	 */
	[System.Serializable()]
	public class Good
	{
		public string	productcode;
		public Category	category;	// enum categories
		public int		price;		// in coins
		public bool		consommable;// is using the item, substract it from inventory
		public bool		onlyOnce; 	// anavailable if already owned
		public string	markerName;	// attribut in the account
		public int		minAppVersion;
		public int		maxAppVersion;
		public string[]	requiredProducts;
		
		/*************************************************************\
		 * Property Value
		 *
		 * return the value of the markerName after "=", or 1 if there
		 * is no value after =
		 */
		public int Value {
			get {
				// "revival=3" gives 3. No '=' or an empty name gives 1. A non-numeric value makes
				// int.Parse throw.
				return (!string.IsNullOrEmpty(markerName) && markerName.Contains("="))
					? int.Parse( markerName.Split('=')[1] )
					: 1;
			}
		}

		/*************************************************************\
		 * Property Marker
		 *
		 * return the code of the markerName before "=". If there is no
		 * "=" in the name. a copy of markerName is returned
		 */
		public string Marker {
			get {
				// An empty markerName falls back to productcode. "revival=3" gives "revival".
				return (string.IsNullOrEmpty(markerName))
					? productcode
					: (markerName.Contains("="))
						? markerName.Split('=')[0]
						: markerName;
			}
		}
	}
}
