using System;

namespace AlriRex
{
    internal class RBRIntegrator
    {
        public bool RelinkRBR() { throw new NotImplementedException(); }
        public void SendRBRCommand(int window, int command, string param, bool a, bool b = false) { throw new NotImplementedException(); }
        public bool WaitRBRMode(int mode, int timeout) { throw new NotImplementedException(); }
    }
}
