using System;

namespace AlriRex
{
    public partial class VELVETRAConfigData
    {
        public void ReadAllConfigurations() { throw new NotImplementedException(); }
    }
}
