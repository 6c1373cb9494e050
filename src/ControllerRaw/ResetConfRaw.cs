/*
 * Resets sections of the shared Configuration to freshly constructed defaults, either one table,
 * one slot or everything at once. Table methods loop over the device-specific counts from
 * CurrentDevice and call the per-slot methods. The sync classes also call those per-slot methods
 * to clear a single inactive slot. ResetRawBlock maps a Blocks value to the matching table reset.
 * Outputs and partitions get their nested arrays allocated and filled here, so code that indexes
 * OutputFunction or PartTypeArmed right after a reset finds an entry in each position.
 */
using System.Runtime.InteropServices;
using Fiber.Model;
using Fiber.Service;
using Fiber.ModelRaw;

namespace Fiber.ControllerRaw
{
    public class ResetConfRaw
    {
        readonly Configuration Conf = Configuration.Instance();

        public void InitTabWrlsSens()
        {
            for (int i = 0; i < CurrentDevice.MaxWirelessSens; i++)
            {
                // Each of the MaxWirelessSens sensor slots gets a new SensWirelessConfig.
                Conf.LoopWrls[i] = new SensWirelessConfig();
            }
        }

        public void InitTabWrlsMaster()
        {
            Conf.WMConfig = new WrlsMasterConfig();
        }

        public void InitTabMS()
        {
            // Every interface row is sized as a NoneInfCnf. The same size is passed to
            // Aux.TwoToOne, so all rows share one width.
            byte[][] interfaces = new byte[CurrentDevice.MaxInterfacesMS][];
            for (int i = 0; i < CurrentDevice.MaxInterfacesMS; i++)
                interfaces[i] = new byte[Marshal.SizeOf(typeof(NoneInfCnf))];
            for (int i = 0; i < CurrentDevice.MaxMS; i++)
            {
                Conf.MS[i] = new MessagSenderConfig();
                Conf.MesSenderFilter[i] = new MessagSenderFilter();
                // Four lo and four hi filter words are set to all ones, 0xFFFFFFFF each.
                for (int j = 0; j < 4; j++)
                {
                    Conf.MesSenderFilter[i].MessagFilter_lo[j] = 0xFFFFFFFF;
                    Conf.MesSenderFilter[i].MessagFilter_hi[j] = 0xFFFFFFFF;
                }
                
                // Rows 0 and 1 are replaced by the serialized Internet and GSM interface configs,
                // which needs MaxInterfacesMS of at least 2. Rows from 2 on keep their zero bytes.
                // Every sender receives the same table.
                interfaces[0] = Serializer.ToRaw(new IternetInfCnf());
                interfaces[1] = Serializer.ToRaw(new GSMInfCnf());
                Conf.MS[i].InterfaceTabl = Aux.TwoToOne(interfaces, Marshal.SizeOf(typeof(NoneInfCnf)));
            }
        }

        public void InitTabPart()
        {
            for (int i = 0; i < CurrentDevice.MaxPart; i++)
            {
                InitPart(i);
            }
        }

        public void InitPart(int i)
        {
            // The partition gets an arming-type array of MaxTypeON entries, with a new TypeArmed
            // in each position.
            Conf.Part[i] = new PartConfig {PartTypeArmed = new TypeArmed[CurrentDevice.MaxTypeON]}; 
            for (int j = 0; j < CurrentDevice.MaxTypeON; j++)
            {
                Conf.Part[i].PartTypeArmed[j] = new TypeArmed();
            }
        }

        public void InitTabOut()
        {
            for (int i = 0; i < CurrentDevice.MaxLocalOut; i++)
            {
                InitOut(i);
            }
        }

        public void InitOut(int i)
        {
            // The output gets a function array of MaxFunctOutputs entries, with a new
            // OutputFunction in each position.
            Conf.Out[i] = new OutConfig {OutputFunction = new OutputFunction[CurrentDevice.MaxFunctOutputs]};
            for (int j = 0; j < CurrentDevice.MaxFunctOutputs; j++)
            {
                Conf.Out[i].OutputFunction[j] = new OutputFunction();
            }
        }

        public void InitTabOther()
        {
            Conf.RS485 = new RS485Config();
        }

        public void InitTabRemote()
        {
            Conf.ConfigServ = new ControlServerConfig();
        }

        public void InitTabUsers()
        {
            for (int i = 0; i < CurrentDevice.MaxUsers; i++)
            {
                InitUser(i);
            }
            // Besides the users, this resets the 16 TypeON entries.
            for (int i = 0; i < 16; i++)
            {
                Conf.TypeON[i] = new LoginTypeArmedPart();
            }
        }

        public void InitUser(int i)
        {
            Conf.User[i] = new UserConfig();
        }

        public void InitTabLoop()
        {
            for (int i = 0; i < CurrentDevice.MaxLocalLoops; i++)
            {
                InitLoop(i);
            }
        }

        public void InitLoop(int i)
        {
            Conf.Loop[i] = new LoopLocalConfig();
            // The loop's raw union bytes are set to the serialized form of Conf.GuardSing.
            Conf.LoopUnion[i] = Serializer.ToRaw(Conf.GuardSing);
        }

        public void InitTabZone()
        {
            for (int i = 0; i < CurrentDevice.MaxZone; i++)
            {
                Conf.Zone[i] = new ZoneConfig();
            }
        }

        /// <summary>
        /// Has no body, so the Ident step of Blocks.All changes nothing.
        /// </summary>
        public void InitTabIdent()
        {

        }

        public void InitTabMod()
        {
            for (int i = 0; i < CurrentDevice.MaxMod; i++)
            {
                InitMod(i);
            }
        }

        public void InitMod(int i)
        {
            Conf.Mod[i] = new ModConfig();
        }

        public void InitTabPult()
        {
            for (int i = 0; i < CurrentDevice.MaxPult; i++)
            {
                InitPult(i);
            }
        }

        public void InitPult(int i)
        {
            Conf.Pult[i] = new PultConfig();
        }

        public void InitTabObject()
        {
            Conf.Obj = new ObjConfig();
        }

        public void InitTabEth()
        {
            Conf.Eth = new EthernetConfig();
        }

        public void InitTabGsm()
        {
            Conf.Gsm = new GSMProfileConf();
        }

        public void ResetRawBlock(Blocks block)
        {
            // A Blocks value that has no case here leaves the configuration untouched.
            switch (block)
            {
                case Blocks.Gsm:
                    InitTabGsm();
                    break;
                case Blocks.Eth:
                    InitTabEth();
                    break;
                case Blocks.Obj:
                    InitTabObject();
                    break;
                case Blocks.Mod:
                    InitTabMod();
                    break;
                case Blocks.Zone:
                    InitTabZone();
                    break;
                case Blocks.Sh:
                    InitTabLoop();
                    break;
                case Blocks.Users:
                    InitTabUsers();
                    break;
                case Blocks.Remote:
                    InitTabRemote();
                    break;
                case Blocks.Other:
                    InitTabOther();
                    break;
                case Blocks.Out:
                    InitTabOut();
                    break;
                case Blocks.Part:
                    InitTabPart();
                    break;
                case Blocks.MS:
                    InitTabMS();
                    break;
                case Blocks.Wrls:
                    InitTabWrlsMaster();
                    break;
                case Blocks.Sens:
                    InitTabWrlsSens();
                    break;
                // Runs every table reset in turn, including the pult table and the Ident step,
                // which no single case reaches.
                case Blocks.All:
                    InitTabGsm();
                    InitTabEth();
                    InitTabObject();
                    InitTabPult();
                    InitTabMod();
                    InitTabIdent();
                    InitTabZone();
                    InitTabLoop();
                    InitTabUsers();
                    InitTabRemote();
                    InitTabOther();
                    InitTabOut();
                    InitTabPart();
                    InitTabMS();
                    InitTabWrlsMaster();
                    InitTabWrlsSens();
                    break;
            }
        }
    }
}
