using System.Globalization;
using System.Text;
namespace Labs.Games.RGC.Helper
{

	/// <summary>
	/// This is a very primitive alien name generator. Please bear with me on this,
	/// I was out of ideas and inspiration, any improvements would be greatly
	/// appreciated
	/// </summary>
	public class NameGenerator
	{
		
    /// <summary>
    /// A very privative alien name generator, perhaps something for an initial seed such as
    /// PathGameScreen.Planet.Position.GetHashCode();
    /// </summary>
    /// <param name="seed"></param>
    /// <param name="prng"></param>
    /// <returns></returns>
    public static string GetStarName(int seed, PredictableRandomiser prng)
        {
            // Every random draw takes the next seed value, so the same seed and prng always give
            // the same name, provided the order of the draws stays as it is. Adding, removing or
            // reordering a draw changes every name after it.
            StringBuilder name = new StringBuilder();
            // There is a 1-in-4 chance of a word prefix. Only when that fails is a
            // letter-plus-serial prefix tried, for example "C547 ", so a name never gets both.
            if (prng.GetRandomValue(seed++, 4) == 1)
                name.Append(prefix[prng.GetRandomValue(seed++, prefix.Length)]);
            else
                if (prng.GetRandomValue(seed++, 8) == 1)
                    name.Append(alpha[prng.GetRandomValue(seed++, alpha.Length)] + GetDigitNumber(seed++, 3, prng) + " ");

            // The duplicate-letter pass below starts here, so the prefix and serial are never
            // checked for doubled letters.
            int startpos = name.Length;

            name.Append(start[prng.GetRandomValue(seed++, start.Length)]);
            if (prng.GetRandomValue(seed++, 8) == 1)
                name.Append(start[prng.GetRandomValue(seed++, start.Length)]);

            name.Append(afterstart[prng.GetRandomValue(seed++, afterstart.Length)]);
            // An optional middle part is added here: a separator (apostrophe, hyphen, " l'" or
            // space) followed by a second start and after-start.
            if (prng.GetRandomValue(seed++, 8) == 1)
            {
                name.Append(optionalafterstart[prng.GetRandomValue(seed++, optionalafterstart.Length)]);
                name.Append(start[prng.GetRandomValue(seed++, start.Length)]);
                name.Append(afterstart[prng.GetRandomValue(seed++, afterstart.Length)]);
            }
            name.Append(ending[prng.GetRandomValue(seed++, ending.Length)]);

            string last = "";
            string cname = name.ToString();
            string temp;
            // Letters are read from the cname snapshot by position i; in name, every letter removed
            // so far stood before i, so the same letter stands that many places earlier.
            for (int i = startpos; i < cname.Length; i++)
            {
                temp = cname.Substring(i, 1);
                if (temp.CompareTo(last) == 0)
                    name.Remove(i - (cname.Length - name.Length), 1);
                last = temp;
            }

            // The star suffix is added after the duplicate pass, so letters repeated between the
            // body and the suffix are kept.
            if (prng.GetRandomValue(seed++, 8) == 1)
                name.Append(suffixStar[prng.GetRandomValue(seed++, suffixStar.Length)]);

            if (prng.GetRandomValue(seed++, 8) == 1)
                name.Append(" " + alpha[prng.GetRandomValue(seed++, alpha.Length)]);

            // The result depends on the current culture, so the casing may differ between
            // machines. ToTitleCase leaves words that are all upper case, such as " IV", as they
            // are.
            // For example, "alpha kiaro major" becomes "Alpha Kiaro Major".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name.ToString());

        }

        /// <summary>
        /// A very privative alien name generator, perhaps something for an initial seed such as
        /// PathGameScreen.Planet.Position.GetHashCode();
        /// </summary>
        /// <param name="seed"></param>
        /// <param name="prng"></param>
        /// <returns></returns>
        public static string GetGalaxyName(int seed, PredictableRandomiser prng)
        {
            // This follows the same draw order as GetStarName but has no duplicate-letter pass and
            // uses the planet suffix list. The same seed will usually not give a star and a galaxy
            // with matching parts.
            StringBuilder name = new StringBuilder();
            if (prng.GetRandomValue(seed++, 4) == 1)
                name.Append(prefix[prng.GetRandomValue(seed++, prefix.Length)]);
            else
                if (prng.GetRandomValue(seed++, 8) == 1)
                    name.Append(alpha[prng.GetRandomValue(seed++, alpha.Length)] + GetDigitNumber(seed++, 3, prng) + " ");

            name.Append(start[prng.GetRandomValue(seed++, start.Length)]);
            if (prng.GetRandomValue(seed++, 8) == 1)
                name.Append(start[prng.GetRandomValue(seed++, start.Length)]);
            name.Append(afterstart[prng.GetRandomValue(seed++, afterstart.Length)]);
            if (prng.GetRandomValue(seed++, 8) == 1)
            {
                name.Append(optionalafterstart[prng.GetRandomValue(seed++, optionalafterstart.Length)]);
                name.Append(start[prng.GetRandomValue(seed++, start.Length)]);
                name.Append(afterstart[prng.GetRandomValue(seed++, afterstart.Length)]);
            }
            name.Append(ending[prng.GetRandomValue(seed++, ending.Length)]);

            if (prng.GetRandomValue(seed++, 8) == 1)
                name.Append(suffix[prng.GetRandomValue(seed++, suffix.Length)]);

            if (prng.GetRandomValue(seed++, 8) == 1)
                name.Append(" " + alpha[prng.GetRandomValue(seed++, alpha.Length)]);


            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name.ToString());

        }

        /// <summary>
        /// to generate serial numbers
        /// </summary>
        /// <param name="seed"></param>
        /// <param name="digits"></param>
        /// <param name="prng"></param>
        /// <returns></returns>
        private static string GetDigitNumber(int seed, int digits, PredictableRandomiser prng)
        {
            // Each digit is prng(seed, 8) + 1, so it always falls in 1..8 and never 0 or 9. Three
            // digits therefore give a value from 111 to 888, and int cannot overflow until more
            // than nine digits are asked for.
            int number = 0;
            while (digits-- > 0)
            {
                number *= 10;
                number += prng.GetRandomValue(seed++, 8) + 1;
            }
            return number.ToString();
        }

        /// <summary>
        /// The constructor is private because all members are static.
        /// </summary>
        private NameGenerator()
		{
		}

		/// <summary>
		/// A list of prefixes for star systems
		/// </summary>
		private static string[] prefix = { "le ","bright ","alpha ","beta ","l'","globula ","whirlpool ",
			"outpost ","dark ","red ","white ","crystal ","crystaline ","rainbow ",
			"cloaked ","great ","celestial ","blue ","azure ","large "};
		
		/// <summary>
		/// To generate serial numbers
		/// </summary>
		private static string[] alpha = { "A","B","C","D","E","F","X","Y","Z" };

		/// <summary>
		/// Startsound param for name generation
		/// </summary>
		private static string[] start = {  "j","k","l","m","n","o","u","av","ox","an","ega","rana","p","r","s","t","hep","hel","ear","qu",
			"fex","h","a","b","c","d","e","f","g","h","jup","has","go","kol","ena","wak","zo","ty","zy",
			"wy","jo","py","rin","ny","fav","sus","ak","th","hex","dw","it","da","re" 
												  };
		
		/// <summary>
		/// After-part of name generation
		/// </summary>
		private static string[] afterstart = { "oo","oa","ae","a","i","olo","uan","aga","e","es","eisle","ahol","unu","an","ey",
			"o","u","i","ese","esa","asa","isa","usa","imi","ij","ija","ola","ole","oy","oida",
			"oide","ayam","eno","yan","avi","ete","iso","itan","up","ika","aa"  };

		/// <summary>
		/// Optional paddings
		/// </summary>
		private static string[] optionalafterstart = { "'","-"," l'"," "};
		
		/// <summary>
		/// Endsound param for name generation
		/// </summary>
		private static string[] ending = {  "anos","acus","asy","aky","aty","anian","agoa","athy","aro","arid","onia","atia","enos","ecus",
			"esy","eky","ety","enian","egoa","ethy","ero","erid","ania","etia","inos","icus","isy",
			"iky","ity","inian","igoa","ithy","iro","irid","enia","itia","onos","ocus","osy","oky",
			"oty","onian","ogoa","othy","oro","orid","inia","otia","unos","ucus","usy","uky","uty",
			"unian","ugoa","uthy","uro","urid","unia","utia","y","aski","usk","oly","aly","in","ocia","acia","ecia","'dur","'dal","'gur"  };
		
		/// <summary>
		/// A list of suffixes for planet names
		/// </summary>
		private static string[] suffix = { " bright"," dim"," sphere"," plain"," barren"," fertile"," desolation"," a"," d"," c",
			" d"," z"," prime"," alpha"," beta"," gamma"," frontier"," primus"," jewel"," cresta",
			" chain"," tauri"," major"," minor"," ancient"};
		
		/// <summary>
		/// A list of suffixes for star system names.
		/// </summary>
		private static string[] suffixStar = { " prime", " alpha", " beta", " gamma", " frontier", " primus", " jewel", " cresta", " centuri",
			" dwarf", " chain", " tauri", " system",  " galaxy", " major", " minor", " ancient", " cold"," I", " II", " III", " IV", " V", " VI", " VII", " VIII", " IX", " X"
		
		};
		
	}
}
