using System;

namespace AlriRex.ViewModels
{
    public class SkinManagerViewModel
    {
        public void ChangeCar(MyCar car) { throw new NotImplementedException(); }
        public void RefreshSkinsAndParts() { throw new NotImplementedException(); }
    }
}
