/*
 * Holds 100 Int16 histogram bins. McNotValid sits at position 0 and Mc01 to Mc99 at positions 1 to
 * 99, and the bins are read and written by name through reflection. ToArray builds the 100-element
 * array in that order. Update and UpdateBin write values back by position. Count and CountBetween
 * both sum over ToArray, so they use the same positions, with McNotValid at position 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BelteTix.NIR.Controller.Common
{
    public class HistogramBinsInt16
    {
        public virtual Int16 McNotValid { get; set; }
        public virtual Int16 Mc01 { get; set; }
        public virtual Int16 Mc02 { get; set; }
        public virtual Int16 Mc03 { get; set; }
        public virtual Int16 Mc04 { get; set; }
        public virtual Int16 Mc05 { get; set; }
        public virtual Int16 Mc06 { get; set; }
        public virtual Int16 Mc07 { get; set; }
        public virtual Int16 Mc08 { get; set; }
        public virtual Int16 Mc09 { get; set; }
        public virtual Int16 Mc10 { get; set; }
        public virtual Int16 Mc11 { get; set; }
        public virtual Int16 Mc12 { get; set; }
        public virtual Int16 Mc13 { get; set; }
        public virtual Int16 Mc14 { get; set; }
        public virtual Int16 Mc15 { get; set; }
        public virtual Int16 Mc16 { get; set; }
        public virtual Int16 Mc17 { get; set; }
        public virtual Int16 Mc18 { get; set; }
        public virtual Int16 Mc19 { get; set; }
        public virtual Int16 Mc20 { get; set; }
        public virtual Int16 Mc21 { get; set; }
        public virtual Int16 Mc22 { get; set; }
        public virtual Int16 Mc23 { get; set; }
        public virtual Int16 Mc24 { get; set; }
        public virtual Int16 Mc25 { get; set; }
        public virtual Int16 Mc26 { get; set; }
        public virtual Int16 Mc27 { get; set; }
        public virtual Int16 Mc28 { get; set; }
        public virtual Int16 Mc29 { get; set; }
        public virtual Int16 Mc30 { get; set; }
        public virtual Int16 Mc31 { get; set; }
        public virtual Int16 Mc32 { get; set; }
        public virtual Int16 Mc33 { get; set; }
        public virtual Int16 Mc34 { get; set; }
        public virtual Int16 Mc35 { get; set; }
        public virtual Int16 Mc36 { get; set; }
        public virtual Int16 Mc37 { get; set; }
        public virtual Int16 Mc38 { get; set; }
        public virtual Int16 Mc39 { get; set; }
        public virtual Int16 Mc40 { get; set; }
        public virtual Int16 Mc41 { get; set; }
        public virtual Int16 Mc42 { get; set; }
        public virtual Int16 Mc43 { get; set; }
        public virtual Int16 Mc44 { get; set; }
        public virtual Int16 Mc45 { get; set; }
        public virtual Int16 Mc46 { get; set; }
        public virtual Int16 Mc47 { get; set; }
        public virtual Int16 Mc48 { get; set; }
        public virtual Int16 Mc49 { get; set; }
        public virtual Int16 Mc50 { get; set; }
        public virtual Int16 Mc51 { get; set; }
        public virtual Int16 Mc52 { get; set; }
        public virtual Int16 Mc53 { get; set; }
        public virtual Int16 Mc54 { get; set; }
        public virtual Int16 Mc55 { get; set; }
        public virtual Int16 Mc56 { get; set; }
        public virtual Int16 Mc57 { get; set; }
        public virtual Int16 Mc58 { get; set; }
        public virtual Int16 Mc59 { get; set; }
        public virtual Int16 Mc60 { get; set; }
        public virtual Int16 Mc61 { get; set; }
        public virtual Int16 Mc62 { get; set; }
        public virtual Int16 Mc63 { get; set; }
        public virtual Int16 Mc64 { get; set; }
        public virtual Int16 Mc65 { get; set; }
        public virtual Int16 Mc66 { get; set; }
        public virtual Int16 Mc67 { get; set; }
        public virtual Int16 Mc68 { get; set; }
        public virtual Int16 Mc69 { get; set; }
        public virtual Int16 Mc70 { get; set; }
        public virtual Int16 Mc71 { get; set; }
        public virtual Int16 Mc72 { get; set; }
        public virtual Int16 Mc73 { get; set; }
        public virtual Int16 Mc74 { get; set; }
        public virtual Int16 Mc75 { get; set; }
        public virtual Int16 Mc76 { get; set; }
        public virtual Int16 Mc77 { get; set; }
        public virtual Int16 Mc78 { get; set; }
        public virtual Int16 Mc79 { get; set; }
        public virtual Int16 Mc80 { get; set; }
        public virtual Int16 Mc81 { get; set; }
        public virtual Int16 Mc82 { get; set; }
        public virtual Int16 Mc83 { get; set; }
        public virtual Int16 Mc84 { get; set; }
        public virtual Int16 Mc85 { get; set; }
        public virtual Int16 Mc86 { get; set; }
        public virtual Int16 Mc87 { get; set; }
        public virtual Int16 Mc88 { get; set; }
        public virtual Int16 Mc89 { get; set; }
        public virtual Int16 Mc90 { get; set; }
        public virtual Int16 Mc91 { get; set; }
        public virtual Int16 Mc92 { get; set; }
        public virtual Int16 Mc93 { get; set; }
        public virtual Int16 Mc94 { get; set; }
        public virtual Int16 Mc95 { get; set; }
        public virtual Int16 Mc96 { get; set; }
        public virtual Int16 Mc97 { get; set; }
        public virtual Int16 Mc98 { get; set; }
        public virtual Int16 Mc99 { get; set; }

        /// <summary>
        /// Returns all the values as an array for easy iteration.
        /// </summary>
        /// <returns></returns>
        public virtual Int16[] ToArray()
        {
            // Any reflection failure gives 100 zeros, the same length as a successful read, so
            // callers indexing by bin position do not go out of range.
            try
            {
                var valueList = new List<Int16>();
                // GetType returns the runtime type, so a subclass overriding the virtual Mc
                // properties is read through its overrides.
                var type = GetType();
                valueList.Add(McNotValid);
                for (var i = 1; i <= 99; i++)
                {
                    // The "00" format pads to two digits: 1 becomes "Mc01" and 99 becomes "Mc99".
                    var propertyName = "Mc" + i.ToString("00");
                    var property = type.GetProperty(propertyName);
                    // All 99 properties exist on this class, so the result holds 100 values:
                    // McNotValid followed by Mc01 to Mc99.
                    if (property != null)
                    {
                        var value = (Int16)property.GetValue(this, null);
                        valueList.Add(value);
                    }
                }
                return valueList.ToArray();
            }
            catch (Exception)
            {
                return new Int16[100];
            }
        }

        /// <summary>
        /// Copies values[0] into McNotValid and values[1] onward into Mc01 onward. Entries past
        /// index 99 are ignored, and bins beyond a short array keep their old values. For example,
        /// a 3-element array sets McNotValid, Mc01 and Mc02 only. A null array throws when Length
        /// is read.
        /// </summary>
        public virtual void Update(Int16[] values)
        {
            if (values.Length == 0)
            {
                return;
            }

            McNotValid = values[0];
            // Caps the loop at index 99, the last bin, so an array longer than 100 cannot reach a
            // missing property.
            int count = Math.Min(values.Length, 100);
            for (int i = 1; i < count; i++)
            {
                UpdateBin(i, values[i]);
            }
        }

        /// <summary>
        /// Sets one Mc bin by number. Numbers with no matching property are ignored silently: 0
        /// gives "Mc00", 100 gives "Mc100" and -1 gives "Mc-01". As a result, McNotValid can only
        /// be set through Update or directly.
        /// </summary>
        public virtual void UpdateBin(int binNo, Int16 value)
        {
            Type type = GetType();
            string propertyName = "Mc" + binNo.ToString("00");
            PropertyInfo pi = type.GetProperty(propertyName);
            if (pi == null)
            {
                return;
            }

            pi.SetValue(this, value, null);
        }

        /// <summary>
        /// Sums all 100 positions, McNotValid included, as Int32. The largest possible total, 100 ×
        /// 32767, fits in Int32.
        /// </summary>
        public virtual Int32 Count
        {
            get { return ToArray().Sum(x => x); }
        }

        /// <summary>
        /// Both bounds are rounded up. The sum then covers array positions from ceil(ge) up to, but
        /// not including, ceil(lt), where position 0 is McNotValid. Example: ge 2.3 and lt 5 give
        /// positions 3 and 4, so the result is Mc03 + Mc04. If lt rounds to no more than ge, the
        /// result is 0.
        /// </summary>
        public virtual Int32 CountBetween(Decimal ge, Decimal lt)
        {
            var data = ToArray();
            var rangeStart = (int)Decimal.Ceiling(ge);
            var rangeEnd = (int)Decimal.Ceiling(lt);
            return data.Skip(rangeStart).Take((rangeEnd - rangeStart)).Sum(x => x);
        }
    }
}
