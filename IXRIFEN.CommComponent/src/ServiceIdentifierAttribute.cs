/*
 * Attribute on Layer7Services members that records, through NeedsInput, whether a service carries
 * input data; the flag is fixed at construction.
 */
using System;

namespace IXRIFEN.CommComponent
{
    public class ServiceIdentifierAttribute : Attribute
    {
        private readonly bool needsInput;
        public ServiceIdentifierAttribute(bool needsInput)
        {
            this.needsInput = needsInput;
        }

        public bool NeedsInput { get { return needsInput; } }
    }
}
