/*
 * Copies each PultItem in a collection to and from the Conf.Pult slot named by its 1-based
 * TitleInd. An active item writes its fields together with the ID_PULT marker. An inactive item
 * instead has its slot rebuilt by ResetConfRaw.InitPult.
 */
using Fiber.Model;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class PultSync : ISync
    {
        private ItemObservableCollection<PultItem> pultModel;

        private Configuration Conf = Configuration.Instance();

        public PultSync(object pultModel)
        {
            this.pultModel = pultModel as ItemObservableCollection<PultItem>;
        }


        public void GetBlock()
        {
            foreach (var pult in pultModel)
            {
                Get(pult);
            }
        }

        public void PutBlock()
        {
            foreach (var pult in pultModel)
            {
                Put(pult);
            }
        }

        private void Get(PultItem pult)
        {
            int i = int.Parse(pult.TitleInd)-1;
            pult.Active = Conf.Pult[i].PultID == Const.ID_PULT;
            // The partition index is stored 0-based and shown 1-based, so raw 0 becomes 1. Put
            // subtracts the 1 again.
            pult.PultPart = Conf.Pult[i].PultPartIndex + 1;
            pult.JumpToPart = Conf.Pult[i].JumpToPart;
            pult.LinkedPartZoneIndication = Conf.Pult[i].LinkedPartZoneIndication;
            pult.UsingInternalIO = Conf.Pult[i].UsingInternalIO;
            // Inf is replaced by a new InfItem on every read.
            pult.Inf = new InfItem();
        }

        private void Put(PultItem pult)
        {
            int i = int.Parse(pult.TitleInd) - 1;
            if (pult.Active)
            {
                Conf.Pult[i].PultID = Const.ID_PULT;
                Conf.Pult[i].PultPartIndex = (byte)(pult.PultPart - 1);
                Conf.Pult[i].JumpToPart = pult.JumpToPart;
                Conf.Pult[i].LinkedPartZoneIndication = pult.LinkedPartZoneIndication;
                Conf.Pult[i].UsingInternalIO = pult.UsingInternalIO;
            }
            else
            {
                new ResetConfRaw().InitPult(i);
            }

        }
    }
}
