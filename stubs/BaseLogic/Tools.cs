// Replacement of the maker's shared base logic (garvoVo.BaseLogic.Tools and .Helpers): the type
// switch, the seeded generator and the embedded resource reader. Small working replacement
// written from its callers; only the called members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace garvoVo.BaseLogic.Tools
{
    /// <summary>Runs the first case whose type matches an object; other types are ignored.</summary>
    public class TypeSwitch
    {
        private readonly List<KeyValuePair<Type, Action<object>>> cases = new List<KeyValuePair<Type, Action<object>>>();

        public TypeSwitch Case<T>(Action<T> action)
        {
            cases.Add(new KeyValuePair<Type, Action<object>>(typeof(T), o => action((T)o)));
            return this;
        }

        public void Switch(object x)
        {
            foreach (var c in cases)
            {
                if (c.Key.IsInstanceOfType(x))
                {
                    c.Value(x);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Seeded generator (Knuth's subtractive method): the same seed gives the same sequence on
    /// every runtime; a copy goes on from the same state without touching the original.
    /// </summary>
    [Serializable]
    public class CoreClrRandom
    {
        public int[] SeedArray { get; set; } = new int[56];
        public int Inext { get; set; }
        public int Inextp { get; set; }

        public CoreClrRandom()
        {
        }

        public CoreClrRandom(int seed)
        {
            int mj = 161803398 - (seed == int.MinValue ? int.MaxValue : Math.Abs(seed));
            SeedArray[55] = mj;
            int mk = 1;
            for (int i = 1; i < 55; i++)
            {
                int ii = (21 * i) % 55;
                SeedArray[ii] = mk;
                mk = mj - mk;
                if (mk < 0) mk += int.MaxValue;
                mj = SeedArray[ii];
            }
            for (int k = 1; k < 5; k++)
            {
                for (int i = 1; i < 56; i++)
                {
                    SeedArray[i] -= SeedArray[1 + (i + 30) % 55];
                    if (SeedArray[i] < 0) SeedArray[i] += int.MaxValue;
                }
            }
            Inext = 0;
            Inextp = 21;
        }

        public CoreClrRandom(CoreClrRandom other)
        {
            SeedArray = (int[])other.SeedArray.Clone();
            Inext = other.Inext;
            Inextp = other.Inextp;
        }

        private int InternalSample()
        {
            if (++Inext >= 56) Inext = 1;
            if (++Inextp >= 56) Inextp = 1;
            int ret = SeedArray[Inext] - SeedArray[Inextp];
            if (ret == int.MaxValue) ret--;
            if (ret < 0) ret += int.MaxValue;
            SeedArray[Inext] = ret;
            return ret;
        }

        /// <summary>A number from 0 up to, not including, maxValue.</summary>
        public int Next(int maxValue)
        {
            if (maxValue < 0) throw new ArgumentOutOfRangeException(nameof(maxValue));
            return (int)(InternalSample() * (1.0 / int.MaxValue) * maxValue);
        }
    }
}

namespace garvoVo.BaseLogic.Helpers
{
    public static class EmbeddedRessourceReader
    {
        public static string[] ReadAllLinesFromEmbeddedRessource(string resourceName, Assembly asm)
        {
            using (var stream = asm.GetManifestResourceStream(resourceName))
            {
                if (stream == null) throw new FileNotFoundException("Embedded resource not found", resourceName);
                using (var reader = new StreamReader(stream))
                {
                    var lines = new List<string>();
                    string line;
                    while ((line = reader.ReadLine()) != null) lines.Add(line);
                    return lines.ToArray();
                }
            }
        }
    }
}
