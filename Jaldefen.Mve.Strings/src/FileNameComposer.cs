using System.Reflection;

using Jaldefen.Mve.Core;
using Jaldefen.Mve.Numerics;
using System.ComponentModel;

namespace Jaldefen.Mve.Strings
{
    /// <summary>
    /// Module that composes a filename form a prefix, number and a suffix. Leading zeroes may be optionally added for the number to be of given length
    /// </summary>
    [ModuleInfo("Pat Example", "Module that composes a filename form a prefix, number and a suffix. Leading zeroes may be optionally added for the number to be of given length")]
    [PortInfo("Number", "An MveInt port that determines the number that will appear in the middle of the resulting filename.")]
    [PortInfo("Filename", "An MveString port that exposes the composed filename")]
    [PortInfo("Prefix", "An MveString port that determines the first part of the resulting filename.")]
    [PortInfo("Suffix", "An MveString port that determines the last part of the resulting filename.")]
    public class FileNameComposer : Module
    {
        private MveString output;	// the result filename

        #region Parameters

        private bool paramsChanged = true;

        /// <summary>
        /// Sets whether or not leading zeros should be added to the beginning of the number
        /// </summary>
        [Description("Sets whether or not leading zeros should be added to the beginning of the number")]
        public bool AddLeadingZeros
        {
            set
            {
                this.addLeadingZeros = value;
                this.paramsChanged = true;
            }
            get
            {
                return addLeadingZeros;
            }
        }
        private bool addLeadingZeros = false;

        /// <summary>
        /// Sets the total length of the number part of the filename. If AddLeadingZeros is set to true, then leading zeros will be added to each number so that the set length is matched, otherwise has no effect.
        /// </summary>
        [Description("Sets the total length of the number part of the filename. If AddLeadingZeros is set to true, then leading zeros will be added to each number so that the set length is matched, otherwise has no effect.")]
        public int NumberLength
        {
            set
            {
                // Rejects values below one before storing them, so numberLength stays at least 1.
                if (value < 1)
                    throw new MveException(this, "Number length must be greater or equal to one for the FileNameComposer module!");

                this.numberLength = value;
                this.paramsChanged = true;
            }
            get
            {
                return numberLength;
            }
        }
        private int numberLength = 3;


        #endregion parameters
        /// <summary>
        /// Constructor.
        /// </summary>
        public FileNameComposer()
        {

            AddInPort("Prefix", typeof(MveString));
            AddInPort("Number", typeof(Integer));
            AddInPort("Suffix", typeof(MveString));
            AddOutPort("Filename", typeof(MveString));
        }
        /// <summary>
        /// Executes the module.
        /// </summary>
        public override void Execute()
        {
            // Reuses the previous filename only when no property changed and every input is the
            // same as on the last run.
            if (!paramsChanged && IsAllDataSame())
            {
                SetOutput("Filename", output, true);
                return;
            }
			
			MveString prefix = (MveString)GetInput("Prefix");
            MveString suffix = (MveString)GetInput("Suffix");
            Integer integer = (Integer)GetInput("Number");

            string ret = "";
            ret += prefix.Value;

            // For a negative number the zeros go before the minus sign: -5 with length 3 gives
            // "0-5".
            string num = integer.Value.ToString();
            if (addLeadingZeros)
            {
                int length = num.Length;
                string zeroes = "";
                // Pads only up to numberLength and never cuts longer numbers: 7 with length 3
                // gives "007", 12345 stays "12345".
                for (int i = 0; i < numberLength - length; i++)
                    zeroes += "0";

                ret += zeroes;
            }
            ret += num;
            // A null prefix or suffix Value adds nothing, because concatenating null gives an
            // empty string.
            ret += suffix.Value;
			this.output = new MveString(ret);
			this.SetOutput("Filename", this.output, false);
			
			this.paramsChanged = false;
        }
    }
}
