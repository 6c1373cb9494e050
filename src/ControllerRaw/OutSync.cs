/*
 * Synchronises every output in an OutItem collection with the Conf.Out array of the shared
 * Configuration, including each output's nested function entries. Each item's 1-based TitleInd
 * selects the slot, so TitleInd "1" maps to Conf.Out[0]. GetBlock fills the models from the raw
 * config, and PutBlock writes them back. On put, an inactive item has its slot rebuilt by
 * ResetConfRaw.InitOut and its functions are not written. SubGet and SubPut convert between
 * seconds shown as text and tenths of a second stored as ushort.
 */
using System;
using Fiber.Model;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
    public class OutSync : ISync
    {
        private readonly ItemObservableCollection<OutItem> outModel;

        //Конфигурация 
        private readonly Configuration Conf = Configuration.Instance();

        public OutSync(object outModel)
        {
            this.outModel = outModel as ItemObservableCollection<OutItem>;
        }

        public void GetBlock()
        {
            foreach (var outp in outModel)
            {
                Get(outp);
            }
        }

        public void PutBlock()
        {
            foreach (var outp in outModel)
            {
                Put(outp);
            }
        }

        private void Get(OutItem output)
        {
            // Конфигурация выходов
            int i = int.Parse(output.TitleInd)-1;
            // An output counts as active only when its slot carries the ID_OUTPUT marker.
            output.Active              = Conf.Out[i].OutID == Const.ID_OUTPUT;
            output.OutPartIndex        = Conf.Out[i].OutPartIndex;
            output.OutIndexInPart      = Conf.Out[i].OutIndexInPart;
            output.OutFaultMonitor     = Convert.ToBoolean(Conf.Out[i].outPack & 0x01);
            // Bit 0 of outPack is the fault-monitor flag and bit 1 is the output type. The
            // location fields below are read according to that type.
            output.TypeOut             = Conf.Out[i].outPack >> 1 & 0x01;
            if (output.TypeOut == (int)OutType.Local)
            {
                // The module index is stored 0-based and shown 1-based, so raw 0 is shown as "1".
                output.LocationFirstItem = (Conf.Out[i].OutModulIndex+1).ToString();
                output.LocationSecondIndex = Conf.Out[i].OutInModul;
            }

            if (output.TypeOut == (int)OutType.Wireless)
            {
                // Wireless address 0 is shown as the placeholder string, which Put turns back into
                // 0. Bits 2-4 of outPack give the second index, 0 to 7.
                output.LocationFirstItem = Conf.Out[i].OutAddrWireless == 0 ? "Нет" : Conf.Out[i].OutAddrWireless.ToString();
                output.LocationSecondIndex = Conf.Out[i].outPack >> 2 & 0x07;
            }
            output.PresetOutInd = Convert.ToInt32(Conf.Out[i].OutIndexPreset);

            var o = output.FuncOutCollection;
            foreach (var outfunc in o)
            {
                SubGet(outfunc, i);
            }
        }

        private void Put(OutItem output)
        {
            var i = int.Parse(output.TitleInd)-1;
            if (output.Active)
            {
                Conf.Out[i].OutID = Const.ID_OUTPUT;
                Conf.Out[i].OutPartIndex = (byte)output.OutPartIndex;
                Conf.Out[i].OutIndexInPart = (byte)output.OutIndexInPart;
                Conf.Out[i].OutFaultMonitor = output.OutFaultMonitor;
                if (output.TypeOut == (int)OutType.Local)
                {
                    Conf.Out[i].OutInModul = (byte)output.LocationSecondIndex;
                    // LocationFirstItem must be numeric here, because int.Parse throws otherwise.
                    // Text "1" stores module index 0.
                    Conf.Out[i].OutModulIndex = (byte)(int.Parse(output.LocationFirstItem)-1);
                }

                if (output.TypeOut == (int)OutType.Wireless)
                {
                    if (output.LocationFirstItem == "Нет") Conf.Out[i].OutAddrWireless = 0;
                    else
                    {
                        byte addr;
                        // A failed parse leaves addr at 0, so unparseable text is stored the same
                        // way as the placeholder.
                        Byte.TryParse(output.LocationFirstItem,out addr);
                        Conf.Out[i].OutAddrWireless = addr;
                    }
                    // Mask 0xE3 clears bits 2-4 before the second location index is ORed in.
                    Conf.Out[i].outPack &= 0xE3;
                    Conf.Out[i].outPack |= (byte)(output.LocationSecondIndex << 2);
                }

                Conf.Out[i].OutIndexPreset = (PresetOutType)(byte)output.PresetOutInd;

                var o = output.FuncOutCollection;
                foreach (var outfunc in o)
                {
                    SubPut(outfunc, i);
                }
            }
            else
            {
                // Replaces the slot with a freshly constructed OutConfig and function array
                // instead of writing the model's values.
                new ResetConfRaw().InitOut(i);
            }
        }

        private void SubGet(object obj, int i)
        {
             var outFunc = obj as FuncOutItem;
            int funcindex = int.Parse(outFunc.TitleInd) - 1;
            outFunc.Active = Convert.ToBoolean(Conf.Out[i].OutputFunction[funcindex].pack_out_cfg & 0x01);
            outFunc.NotValTimeWorkOut = (Conf.Out[i].OutputFunction[funcindex].time_work_output / 10d).ToString();
            outFunc.NotValTimeOnOut = (Conf.Out[i].OutputFunction[funcindex].time_output_on / 10d).ToString();
            // The off time is derived as period minus on time. For example, period 50 and on time
            // 20 give (50-20)/10 = 3.
            outFunc.NotValTimeOffOut = ((Conf.Out[i].OutputFunction[funcindex].period_output - Conf.Out[i].OutputFunction[funcindex].time_output_on) / 10d).ToString();
            outFunc.EventOutInd = Convert.ToInt32(Conf.Out[i].OutputFunction[funcindex].type_output_funct);
        }

        private void SubPut(object obj, int i)
        {
            var outFunc = obj as FuncOutItem;
            int funcindex = int.Parse(outFunc.TitleInd)-1;
            // Clears bits 0-1, then sets only bit 0 from Active.
            Conf.Out[i].OutputFunction[funcindex].pack_out_cfg &= 0xFC;
            Conf.Out[i].OutputFunction[funcindex].pack_out_cfg |= Convert.ToByte(outFunc.Active);
            double ontime;
            // Seconds become tenths, so text "1.5" stores 15. Text that fails to parse leaves the
            // stored value unchanged.
            if (double.TryParse(outFunc.TimeWorkOut, out ontime)) Conf.Out[i].OutputFunction[funcindex].time_work_output = (ushort)(ontime * 10d);
            double actime;
            if (double.TryParse(outFunc.TimeOnOut, out actime)) Conf.Out[i].OutputFunction[funcindex].time_output_on = (ushort)(actime * 10d);
            double inttime;
            // The period is stored as on time plus off time. On 2.0 and off 3.0 give 50. If
            // TimeOnOut failed to parse, actime is 0, and the period is just the off time times
            // ten.
            if (double.TryParse(outFunc.TimeOffOut, out inttime))
                Conf.Out[i].OutputFunction[funcindex].period_output = (ushort)((inttime + actime) * 10d);
            Conf.Out[i].OutputFunction[funcindex].type_output_funct = (OutEvents)(byte)outFunc.EventOutInd;
        }
    }
}
