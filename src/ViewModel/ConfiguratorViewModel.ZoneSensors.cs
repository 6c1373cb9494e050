/*
 * Zone configuration commands for the configurator view model. They attach sensors to the selected
 * zone, detach them, navigate from a zone loop to its loop or wireless sensor, and check a chosen
 * partition. Most methods work on SelectedZone and its ZoneLoopCollection, where a slot counts as
 * used only while Active is true. After changing loops, the commands assign SelectedZone to itself
 * so its setter runs again. The file also builds double-guard thresholds and state labels, and
 * shows dialogs on the UI thread.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Fiber.ControllerRaw;
using Fiber.Model;
using Fiber.Properties;
using Fiber.Service;
using Fiber.View;
using Fiber.View.ConfiguratorControls.Zone;
using System.Windows.Controls;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : INPC
    {
        /// <summary>
        /// Returns the four state labels and the five loop thresholds of Conf.GuardDoubl. The pack2
        /// value selects one of eight orderings of the same four labels. Any other value leaves the
        /// state list empty while the thresholds are still returned.
        /// </summary>
        private (List<string>, List<string>) GetGuardDoubleThresholds()
        {
            // This call is made before Conf.GuardDoubl is read, so the values below are read after
            // it.
            new ShSync(null).Put(SelectedSh);

            List<string> thresholds = new List<string>
            {
                Conf.GuardDoubl.GDoublLoopThr1.ToString(),
                Conf.GuardDoubl.GDoublLoopThr2.ToString(),
                Conf.GuardDoubl.GDoublLoopThr3.ToString(),
                Conf.GuardDoubl.GDoublLoopThr4.ToString(),
                Conf.GuardDoubl.GDoublLoopThr5.ToString()
            };

            List<string> states = new List<string>();
            // Each case lists the states in a different order, so each position in the list is
            // paired with the label that pack2 assigns to it.
            switch (Conf.GuardDoubl.pack2)
            {
                case 228:
                    states.Add("норма");
                    states.Add("сработка A");
                    states.Add("сработка B");
                    states.Add("сработка A, B");
                    break;
                case 78:
                    states.Add("сработка B");
                    states.Add("сработка A, B");
                    states.Add("норма");
                    states.Add("сработка A");
                    break;
                case 177:
                    states.Add("сработка A");
                    states.Add("норма");
                    states.Add("сработка A, B");
                    states.Add("сработка B");
                    break;
                case 27:
                    states.Add("сработка A, B");
                    states.Add("сработка B");
                    states.Add("сработка A");
                    states.Add("норма");
                    break;
                case 216:
                    states.Add("норма");
                    states.Add("сработка B");
                    states.Add("сработка A");
                    states.Add("сработка A, B");
                    break;
                case 114:
                    states.Add("сработка B");
                    states.Add("норма");
                    states.Add("сработка A, B");
                    states.Add("сработка A");
                    break;
                case 141:
                    states.Add("сработка A");
                    states.Add("сработка A, B");
                    states.Add("норма");
                    states.Add("сработка B");
                    break;
                case 39:
                    states.Add("сработка A, B");
                    states.Add("сработка A");
                    states.Add("сработка B");
                    states.Add("норма");
                    break;
            }

            return (states, thresholds);
        }

        private void OpenCalculator()
        {
            if (selectedSh == null) return;
            // The selected loop's open/close value and deviation are passed as dialog arguments in
            // this order.
            new OpenWindow<ResCalculator>().ShowDialog(new object[] { selectedSh.ShSingleOpenClose, selectedSh.DeviationSingle });
        }

        private void DlgMsgThreadSafe(string message)
        {
            // Invoke is synchronous, so the caller waits until the dialog is closed. The null
            // check skips the message when no Application exists.
            Application.Current?.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                new DialogMessage(message).ShowDialog();
            }));
        }

        /// <summary>
        /// The loop type is matched by its description string. Loops of any other type, such as
        /// passive ones, do not navigate anywhere.
        /// </summary>
        private void JumpFromZone()
        {
            if (SelectedZone == null) return;
            if (SelectedZone.SelectedZoneLoop == null) return;

            int loopNum = SelectedZone.SelectedZoneLoop.LoopNum;
            if (SelectedZone.SelectedZoneLoop.ZoneTypeLoopItem == EnumHelper.Description(TypeLoop.Local))
            {
                // The block is switched first, then the loop with an ID equal to LoopNum is
                // selected. If no loop matches, null is selected.
                SelectedBlock = BlockCollection.Where(a => a.BlockValue == Blocks.Sh).FirstOrDefault();
                SelectedSh = ShCollection.Where(a => a.ID == loopNum).FirstOrDefault();
                SelectMenuItem(true);
            }
            else if (SelectedZone.SelectedZoneLoop.ZoneTypeLoopItem == EnumHelper.Description(TypeLoop.Wireless))
            {
                SelectedBlock = BlockCollection.Where(a => a.BlockValue == Blocks.Wrls).FirstOrDefault();
                // Resets the wireless tab index to 0 before the sensor is selected.
                Wireless.ManufactTabInd = 0;
                Wireless.SelectedWrlsSens = Wireless.WrlsSensCollection.Where(a => a.ID == loopNum).FirstOrDefault();
                SelectMenuItem(false);
            }
        }

        /// <summary>
        /// Every open Configurator window gets its tree or menu item selected, not only the active
        /// one.
        /// </summary>
        private void SelectMenuItem(bool isShlf)
        {
            foreach (Window window in Application.Current.Windows)
            {
                Configurator configurator = window as Configurator;
                if (configurator == null) continue;

                if (isShlf)
                    configurator.ShTreeItem.IsSelected = true;
                else
                    configurator.wrlsMenuItem.IsSelected = true;
            }
        }

        private void RemoveSensLinksCom()
        {
            if (SelectedZone == null) return;

            DialogMessage dialog = new DialogMessage("Конфигурирование", "Отключить от зоны подключенные к ней шлейфы/датчики?", MessageBoxButton.YesNo);
            // Only an explicit false result cancels, because ShowDialog returns a nullable bool
            // and a null result goes on.
            if (dialog.ShowDialog() == false) return;

            // The selection is cleared before the loops are reset, and afterwards the first slot
            // is selected.
            SelectedZone.SelectedZoneLoop = null;
            SelectedZone.NumActiveLoops = "";
            foreach (ZoneLoopItem loop in SelectedZone.ZoneLoopCollection)
            {
                loop.Active = false;
                loop.ZoneTypeLoopItem = EnumHelper.Description(TypeLoop.Passiv);
            }
            SelectedZone.SelectedZoneLoop = SelectedZone.ZoneLoopCollection[0];
        }

        private void AddSensToZoneCom(object sender)
        {
            Window window = sender as Window;
            // The window is blurred only while the add dialog is open. It is unblurred on both the
            // accept and the cancel path.
            if (window != null) Blur.BlurEnable(window);

            OpenWindow<AddLoopDlg> dialog = new OpenWindow<AddLoopDlg>();
            if (dialog.ShowDialog(new object[] { this }) == true)
            {
                ConnectSensorsToZoneFromList();
            }

            if (window != null) Blur.BlurDisable(window);
        }

        /// <summary>
        /// Copies each active sensor from SensorsCollection into the next inactive zone slot. For
        /// example, with slots 0 and 1 in use and two sensors ticked, they go to slots 2 and 3.
        /// </summary>
        private void ConnectSensorsToZoneFromList()
        {
            if (SelectedZone == null) return;

            foreach (ZoneLoopItem sensor in SensorsCollection)
            {
                if (!sensor.Active) continue;

                // The slot filled in the last pass is now Active, so each search returns the next
                // free one.
                ZoneLoopItem slot = GetFreeZoneSlot();
                if (slot == null)
                {
                    MessageBox.Show("К зоне можно присоединить только 16 датчиков!");
                    // Returns early: sensors copied before this point stay attached, and the rest
                    // are dropped.
                    return;
                }

                slot.Active = true;
                slot.NumChanals = sensor.NumChanals;
                slot.LoopChan = sensor.LoopChan;
                slot.LoopNum = sensor.LoopNum;
                slot.ZoneTypeLoopItems = sensor.ZoneTypeLoopItems;
                slot.ZoneTypeLoopItem = sensor.ZoneTypeLoopItem;
                slot.ZoneNumLoopItems = sensor.ZoneNumLoopItems;
                slot.ZoneNumLoopItem = sensor.ZoneNumLoopItem;
                slot.SensModel = sensor.SensModel;
            }
            SelectedZone = SelectedZone;
        }

        /// <summary>
        /// Returns the first inactive loop in collection order, or null when every slot is active.
        /// </summary>
        private ZoneLoopItem GetFreeZoneSlot()
        {
            foreach (ZoneLoopItem loop in SelectedZone.ZoneLoopCollection)
            {
                if (!loop.Active) return loop;
            }
            return null;
        }

        private void DelSensFromZoneCom()
        {
            if (SelectedZone == null) return;
            if (SelectedZone.SelectedZoneLoop == null) return;

            // Deactivates the selected loop, then moves the selection. An active loop with the
            // same LoopNumPP is preferred; otherwise the selection goes to the last active loop.
            // For example, with active LoopNumPP 1, 2 and 3, deleting 2 selects 3. If no loop
            // stays active, the selection still points to the deactivated loop.
            int loopNumPP = SelectedZone.SelectedZoneLoop.LoopNumPP;
            SelectedZone.SelectedZoneLoop.Active = false;
            SelectedZone.SelectedZoneLoop.ZoneTypeLoopItem = EnumHelper.Description(TypeLoop.Passiv);

            ZoneLoopItem lastActive = null;
            foreach (ZoneLoopItem loop in SelectedZone.ZoneLoopCollection)
            {
                if (!loop.Active) continue;

                if (loop.LoopNumPP == loopNumPP)
                {
                    SelectedZone.SelectedZoneLoop = loop;
                    lastActive = null;
                    break;
                }
                lastActive = loop;
            }

            if (lastActive != null) SelectedZone.SelectedZoneLoop = lastActive;
            SelectedZone = SelectedZone;
        }

        /// <summary>
        /// Returns the 1-based partition number from CurrentVirtualPart.TitleInd. It returns 0 when
        /// the text is not a byte or the partition is inactive. For example, "3" checks
        /// PartCollection[2] and returns 3 if it is active.
        /// </summary>
        private byte CheckSelectedPartition()
        {
            byte partition;
            if (!byte.TryParse(CurrentVirtualPart.TitleInd, out partition)) return 0;

            if (!PartCollection[partition - 1].Active)
            {
                UpdateStatus("Данный раздел неактивен.");
                ShowMsg("Данный раздел неактивен", NotifierType.Information);
                return 0;
            }
            return partition;
        }
    }
}
