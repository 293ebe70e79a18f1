/*
 * Stores a 100-bin integer histogram as separate properties named Bucket00 through Bucket99. The
 * three methods reach those properties by name through reflection, building each name from a loop
 * index. ToArray reads the bins out in order. Add sums another instance's bins into this one.
 * FillBinProperties writes an array back into the bins. Each method catches exceptions instead of
 * throwing them, so a failure leaves partial or default results rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BelteTix.NIR.Controller.Common
{
    [Serializable]
	public class HistogramBinsInt
    {
        /// <summary>
        /// The exact names matter: every method looks up "Bucket" plus a two-digit index, so a
        /// renamed bucket is silently skipped by all three methods.
        /// </summary>
        public virtual Int32 Bucket00 { get; set; }

        public virtual Int32 Bucket01 { get; set; }

        public virtual Int32 Bucket02 { get; set; }

        public virtual Int32 Bucket03 { get; set; }

        public virtual Int32 Bucket04 { get; set; }

        public virtual Int32 Bucket05 { get; set; }

        public virtual Int32 Bucket06 { get; set; }

        public virtual Int32 Bucket07 { get; set; }

        public virtual Int32 Bucket08 { get; set; }

        public virtual Int32 Bucket09 { get; set; }

        public virtual Int32 Bucket10 { get; set; }

        public virtual Int32 Bucket11 { get; set; }

        public virtual Int32 Bucket12 { get; set; }

        public virtual Int32 Bucket13 { get; set; }

        public virtual Int32 Bucket14 { get; set; }

        public virtual Int32 Bucket15 { get; set; }

        public virtual Int32 Bucket16 { get; set; }

        public virtual Int32 Bucket17 { get; set; }

        public virtual Int32 Bucket18 { get; set; }

        public virtual Int32 Bucket19 { get; set; }

        public virtual Int32 Bucket20 { get; set; }

        public virtual Int32 Bucket21 { get; set; }

        public virtual Int32 Bucket22 { get; set; }

        public virtual Int32 Bucket23 { get; set; }

        public virtual Int32 Bucket24 { get; set; }

        public virtual Int32 Bucket25 { get; set; }

        public virtual Int32 Bucket26 { get; set; }

        public virtual Int32 Bucket27 { get; set; }

        public virtual Int32 Bucket28 { get; set; }

        public virtual Int32 Bucket29 { get; set; }

        public virtual Int32 Bucket30 { get; set; }

        public virtual Int32 Bucket31 { get; set; }

        public virtual Int32 Bucket32 { get; set; }

        public virtual Int32 Bucket33 { get; set; }

        public virtual Int32 Bucket34 { get; set; }

        public virtual Int32 Bucket35 { get; set; }

        public virtual Int32 Bucket36 { get; set; }

        public virtual Int32 Bucket37 { get; set; }

        public virtual Int32 Bucket38 { get; set; }

        public virtual Int32 Bucket39 { get; set; }

        public virtual Int32 Bucket40 { get; set; }

        public virtual Int32 Bucket41 { get; set; }

        public virtual Int32 Bucket42 { get; set; }

        public virtual Int32 Bucket43 { get; set; }

        public virtual Int32 Bucket44 { get; set; }

        public virtual Int32 Bucket45 { get; set; }

        public virtual Int32 Bucket46 { get; set; }

        public virtual Int32 Bucket47 { get; set; }

        public virtual Int32 Bucket48 { get; set; }

        public virtual Int32 Bucket49 { get; set; }

        public virtual Int32 Bucket50 { get; set; }

        public virtual Int32 Bucket51 { get; set; }

        public virtual Int32 Bucket52 { get; set; }

        public virtual Int32 Bucket53 { get; set; }

        public virtual Int32 Bucket54 { get; set; }

        public virtual Int32 Bucket55 { get; set; }

        public virtual Int32 Bucket56 { get; set; }

        public virtual Int32 Bucket57 { get; set; }

        public virtual Int32 Bucket58 { get; set; }

        public virtual Int32 Bucket59 { get; set; }

        public virtual Int32 Bucket60 { get; set; }

        public virtual Int32 Bucket61 { get; set; }

        public virtual Int32 Bucket62 { get; set; }

        public virtual Int32 Bucket63 { get; set; }

        public virtual Int32 Bucket64 { get; set; }

        public virtual Int32 Bucket65 { get; set; }

        public virtual Int32 Bucket66 { get; set; }

        public virtual Int32 Bucket67 { get; set; }

        public virtual Int32 Bucket68 { get; set; }

        public virtual Int32 Bucket69 { get; set; }

        public virtual Int32 Bucket70 { get; set; }

        public virtual Int32 Bucket71 { get; set; }

        public virtual Int32 Bucket72 { get; set; }

        public virtual Int32 Bucket73 { get; set; }

        public virtual Int32 Bucket74 { get; set; }

        public virtual Int32 Bucket75 { get; set; }

        public virtual Int32 Bucket76 { get; set; }

        public virtual Int32 Bucket77 { get; set; }

        public virtual Int32 Bucket78 { get; set; }

        public virtual Int32 Bucket79 { get; set; }

        public virtual Int32 Bucket80 { get; set; }

        public virtual Int32 Bucket81 { get; set; }

        public virtual Int32 Bucket82 { get; set; }

        public virtual Int32 Bucket83 { get; set; }

        public virtual Int32 Bucket84 { get; set; }

        public virtual Int32 Bucket85 { get; set; }

        public virtual Int32 Bucket86 { get; set; }

        public virtual Int32 Bucket87 { get; set; }

        public virtual Int32 Bucket88 { get; set; }

        public virtual Int32 Bucket89 { get; set; }

        public virtual Int32 Bucket90 { get; set; }

        public virtual Int32 Bucket91 { get; set; }

        public virtual Int32 Bucket92 { get; set; }

        public virtual Int32 Bucket93 { get; set; }

        public virtual Int32 Bucket94 { get; set; }

        public virtual Int32 Bucket95 { get; set; }

        public virtual Int32 Bucket96 { get; set; }

        public virtual Int32 Bucket97 { get; set; }

        public virtual Int32 Bucket98 { get; set; }

        public virtual Int32 Bucket99 { get; set; }

        /// <summary>
        /// Builds the array by asking for each bucket by name and reading it. A bucket that can't
        /// be found is left out, which shortens the result and shifts later values down one slot.
        /// If an exception is thrown, it returns a zero-filled array of 100 instead.
        /// </summary>
        public virtual Int32[] ToArray()
        {
            try
            {
                // GetType gives the runtime type, so a subclass that overrides a bucket property
                // is read through its override.
                Type t = this.GetType();
                List<Int32> values = new List<Int32>();
				
                for (Int32 i = 0; i <= 99; i++)
                {
                    // The "00" format pads single digits, e.g. 7 becomes "Bucket07" and 42 becomes
                    // "Bucket42", which matches the declared names.
                    String name = "Bucket" + i.ToString("00");
                    PropertyInfo p = t.GetProperty(name);

                    if (p != null)
                    {
                        // The boxed value is unboxed as Int32, which matches the declared type of
                        // every bucket.
                        Int32 value = (Int32)p.GetValue(this, null);
                        values.Add(value);
                    }
                }

                return values.ToArray();
            }
            catch (Exception)
            {
                // return an empty bin set.
                return new Int32[100];
            }
        }

        /// <summary>
        /// Adds source's bins into this instance, bin by bin: if source.Bucket05 is 3 and
        /// this.Bucket05 is 4, this.Bucket05 becomes 7. The whole loop sits in one try, so an
        /// exception part way through leaves the earlier bins summed and the later ones unchanged.
        /// A null source makes the first read throw, so nothing changes.
        /// </summary>
        public virtual void Add(HistogramBinsInt source)
        {
            try
            {
                // The property found on this instance's type is also used to read source, so
                // source must be an instance of that type, or the read throws and the catch ends
                // the loop.
                Type t = this.GetType();
                
				for (Int32 i = 0; i <= 99; i++)
                {
                    String name = "Bucket" + i.ToString("00");
                    PropertyInfo p1 = t.GetProperty(name);

                    if (p1 != null)
                    {
                        Int32 sourceData = (Int32)p1.GetValue(source, null);
                        Int32 currData = (Int32)p1.GetValue(this, null);
                        p1.SetValue(this, sourceData + currData, null);
                    }
                }
            }
            catch (Exception)
            {
                // Not sure how to best handle this. For now, just eat it.
            }
        }

        // Walk the property values, and insert the values into the appropriate property.
        public virtual void FillBinProperties(Int32[] values)
        {
            // An empty array changes nothing. A null array is not caught: reading Length throws
            // here, before any try is entered.
            if (values.Length == 0)
            {
                return;
            }
            // Looked up once; the loop reuses the type for every index.
            Type info = this.GetType();

			// Index i fills bucket i. Fewer than 100 values leave the higher buckets as they were.
			// With more than 100, indexes from 100 up produce names such as "Bucket100" that don't
			// exist, so they are skipped.
			for (Int32 i = 0; i < values.Length; i++)
            {
                // The try is placed inside the loop, so a failure on one bucket skips only that
                // bucket and the rest are still written.
                try
                {
                    String name = "Bucket" + i.ToString("00");
                    // Returns null for names that don't exist, which is how out-of-range indexes
                    // are detected without throwing.
                    PropertyInfo p1 = info.GetProperty(name);
                    
					if (p1 == null)
                    {
                        // Skips only this index; later values in the array are still processed.
                        continue;
                    }

                    // Since we use shorts to hold the values from the controller, even though the bins can be signed, there isn't even a value below 0.
                    // So, we can just drop it in.
                    p1.SetValue(this, values[i], null);
                }
                catch (Exception)
                {
                    // Something is off (or we've run off the end of the bins) Not sure how to handle this. For now, we'll just eat it.
                }
            }
        }
	}
}
