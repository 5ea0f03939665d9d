using System;
using System.ComponentModel;
using System.Reflection;

using Jaldefen.Mve.Core;

namespace Jaldefen.Mve.Strings
{
    /// <summary>
    /// Outputs a string defined at design time.
    /// </summary>
    [PortInfo("String", "Output MveString.")]
    [ModuleInfo("Pat Example",  "A source of constant string. Use the Value property to set the string value.")]
    public class StringSource : Module
    {
        private string str;
        private MveString output;

        /// <summary>
        /// String value that will appear as output. Should not contain the ]]&gt; sequence as it cannot be exported to XML.
        /// </summary>
        [Description("String value that will appear as output. Should not contain the ]]> sequence as it cannot be exported to XML.")]
        public string Value
        {
            set
            {
                this.str = value;
                this.paramsChanged = true;
            }
            get
            {
                return this.str;
            }
        }            

        /// <summary>
        /// Starts true so the first Execute always creates and publishes the output, even when
        /// Value was never set.
        /// </summary>
        private bool paramsChanged = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StringSource()
        {
            AddOutPort("String", typeof(MveString));
        }

        /// <summary>
        /// Executes the module.
        /// </summary>
        public override void Execute()
        {
            // Builds a new MveString only after Value changes; otherwise the cached instance is
            // re-sent with the flag that marks it as unchanged.
            if (this.paramsChanged)
            {
                this.output = new MveString(this.str);
                SetOutput("String", this.output, false);		
                this.paramsChanged = false;
            }
            else
                SetOutput("String", this.output, true);		
        }

    }
}
