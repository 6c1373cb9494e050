/*
 * Keeps the configurator's derived state in step with edits made in its item collections, and
 * marks the edited block through spy.TurnOnBlockItem. Each handler gets the changed property name
 * and reacts only to the names it lists: it may rebuild dependent lists, redraw grids, move the
 * selection, or recompute resistor thresholds, scheme pictures and output locations. Many handlers
 * detach themselves, or a child handler, before making their own writes and attach again
 * afterwards, so those writes do not re-enter the same handler. The compose helpers fill an item's
 * choice list first and only then move its index. Output composition always runs in the order
 * location list, sub-location list, control flag.
 */
using Fiber.Model;
using Fiber.Service;
using Fiber.View;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace Fiber.ViewModel
{
    public partial class ConfiguratorViewModel : Model.INPC
    {
        #region PartCollection

        /// <summary>
        /// Handles edits to a part. Changing Active refreshes part availability across the real,
        /// virtual and sorted part collections, repacks the impact grid and builds a fresh filtered
        /// view of the parts.
        /// </summary>
        private void PartCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<PartItem> e)
        {
            if (e.PropertyName == "Active")
            {
                Finder finder = new Finder();
                // Availability is recomputed before the grid repack and the view rebuild, so both
                // of them see the updated state.
                finder.DescriptPartAvailable(this.PartCollection, VirtualPartCollection, SortPartCollection);
                
                ImpactDataGridRepack();
                // A new CollectionViewSource is created on every Active change, so the filter has
                // to be attached again to this new view.
                ActivePartitions = new CollectionViewSource { Source = this.PartCollection }.View;
                ActivePartitions.Filter = ActivePartitionsFilter;
            }
            // The listed property names are selection or lock flags and do not mark the part block
            // as changed; every other property does.
            if (e.PropertyName == "SelectedPartTypeOn" || e.PropertyName == "LoopImpactCollection"
                || e.PropertyName == "SettingType1IsLocked" || e.PropertyName == "SettingType2IsLocked"
                || e.PropertyName == "SettingType3IsLocked" || e.PropertyName == "SettingType4IsLocked"
                || e.PropertyName == "AllPartIsLocked" || e.PropertyName == "ObjIsLocked" || e.PropertyName == "ObjIsUnLocked")
            {
            }
            else
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Part, e.Item.TitleInd);
            }

            // Removing the handler before adding it leaves this handler attached exactly once,
            // however many times a part edit runs.
            SelectedPart.PartTypeOnCollection.ItemPropertyChanged -= PartTypeOnCollection_ItemPropertyChanged;
            SelectedPart.PartTypeOnCollection.ItemPropertyChanged += PartTypeOnCollection_ItemPropertyChanged;
            SelectedPart.LoopImpactCollection.ItemPropertyChanged -= LoopImpactCollection_ItemPropertyChanged;
            SelectedPart.LoopImpactCollection.ItemPropertyChanged += LoopImpactCollection_ItemPropertyChanged;

            // A new type-on selection gets a different loop collection, so the type-on grid is
            // repacked and the handler is moved onto that collection.
            if (e.PropertyName == "SelectedPartTypeOn")
            {
                TypeOnDataGridRepack();
                SelectedPart.SelectedPartTypeOn.LoopTypeONCollection.ItemPropertyChanged -= LoopTypeONCollection_ItemPropertyChanged;
                SelectedPart.SelectedPartTypeOn.LoopTypeONCollection.ItemPropertyChanged += LoopTypeONCollection_ItemPropertyChanged;
            }
        }

        /// <summary>
        /// PartItem-> descriptPart
        /// </summary>
        private void LoopImpactCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<PartDataGridImpact> e)
        {
            // The sender is not used; the change is always charged to the currently selected part,
            // whichever collection raised it.
            spy.TurnOnBlockItem(BlockCollection, Blocks.Part, SelectedPart.TitleInd);
        }

        /// <summary>
        /// PartItem-> descriptPart
        /// </summary>
        private void PartTypeOnCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<PartTypeOnItem> e)
        {
            // Marks the selected part's block whenever any of its type-on items changes.
            spy.TurnOnBlockItem(BlockCollection, Blocks.Part, SelectedPart.TitleInd);
        }

        /// <summary>
        /// PartItem-> descriptPart
        /// </summary>
        private void LoopTypeONCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<PartDataGridTypeON> e)
        {
            // Marks the selected part's block for edits in the loop list of the selected type-on
            // item.
            spy.TurnOnBlockItem(BlockCollection, Blocks.Part, SelectedPart.TitleInd);
        }
        #endregion
        #region ZoneCollection
        /// <summary>
        ///     Перестраиваем конфигурации зоны
        /// </summary>
        private void ZoneLoopSetup(bool DoAutosetLoop)
        {
            // With no zone selected there is nothing to rebuild, so the method returns before
            // touching any handler.
            if (SelectedZone == null) return;
            Debug.WriteLine("       *** ZoneLoopSetup *** " + DoAutosetLoop.ToString());
            // The loop handler is detached while the description and composition write into the
            // zone's loops, so those writes do not fire ZoneLoopCollection_ItemPropertyChanged
            // again.
            SelectedZone.ZoneLoopCollection.ItemPropertyChanged -= ZoneLoopCollection_ItemPropertyChanged;
            // The description is refreshed first and the composition second; DoAutosetLoop is
            // passed only to the composition step.
            ZoneLoopDescription(SelectedZone.SelectedZoneLoop);
            ZoneLoopCompose(SelectedZone, SelectedZone.SelectedZoneLoop, DoAutosetLoop);
            SelectedZone.ZoneLoopCollection.ItemPropertyChanged += ZoneLoopCollection_ItemPropertyChanged;
        }

        /// <summary>
        /// Handles edits to a zone. Block marking uses the edited item, but the later rebuild steps
        /// act on the selected zone.
        /// </summary>
        private void ZoneCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<ZoneItem> e)
        {
            Debug.WriteLine("*** ИЗМЕНЕНИЕ ZoneCollection_Item *** " + e.PropertyName);
	        
            // These are derived or display values that the handler writes back itself, such as
            // NumActiveLoops, so they are kept from marking the zone block.
            if (e.PropertyName != "LoopNumPP"
                && e.PropertyName != "NumActiveLoops"
                && e.PropertyName != "ShowLinkRemoveBut" && e.PropertyName != "DontHasActiveLoops"
                && e.PropertyName != "SelectedZoneLoop")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Zone, e.Item.TitleInd);
            }
	        
            // Marking runs before this check, so a change still marks the block when no zone is
            // selected.
            if(selectedZone == null) return;
                // Changes to the zone's placement or type change which type-on rows apply, so the
                // grid is repacked.
                if (e.PropertyName == "ZonePartIndex"
                    || e.PropertyName == "ZoneIndexInPart" || e.PropertyName == "ZoneTypeInd"
                    || e.PropertyName == "ZonePreTypeInd" || e.PropertyName == "TypeOn")
                {
                    TypeOnDataGridRepack();
                }
                if (e.PropertyName == "SelectedZoneLoop")
                {
                    ZoneLoopSetup(false);
                    // Clearing NumActiveLoops raises a change on a name that the filter above
                    // excludes, so it does not mark the block again.
                    selectedZone.NumActiveLoops = "";
                }
                if (e.PropertyName == "ZoneTypeInd")
                {
                    // A new zone type swaps the list of pre-types and resets the pre-type to index
                    // 0; the loops are rebuilt afterwards against that reset pre-type.
                    ZoneCompose(selectedZone, true);
                    ZoneLoopSetup(false);
                }

                // Reattaches to the selected zone's loop collection, which may be a different
                // collection after a selection change.
                SelectedZone.ZoneLoopCollection.ItemPropertyChanged -= ZoneLoopCollection_ItemPropertyChanged;
                SelectedZone.ZoneLoopCollection.ItemPropertyChanged += ZoneLoopCollection_ItemPropertyChanged;
        }


        /// <summary>
        /// Handles edits to one loop of a zone. The loop finds its owning zone through
        /// CurrentZoneInd, and a negative index means it has no zone, so nothing happens.
        /// </summary>
        private void ZoneLoopCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<ZoneLoopItem> e)
        {
            if (e.Item.CurrentZoneInd < 0) return;
            // Detached from the owning zone's loops while ZoneLoopSetup and the relocation below
            // write into them.
            ZoneCollection[e.Item.CurrentZoneInd].ZoneLoopCollection.ItemPropertyChanged -= ZoneLoopCollection_ItemPropertyChanged;
            Debug.WriteLine("*** ИЗМЕНЕНИЕ ZoneLoopCollection_Item *** " + e.PropertyName);
            if (e.PropertyName == "ZoneTypeLoopItem")
            {
                // A change of loop type rebuilds the selected zone's loops with auto-setting
                // turned on, unlike the other callers, which pass false.
                ZoneLoopSetup(true);
                if (selectedZone != null) selectedZone.NumActiveLoops = "";
            }
            if (e.PropertyName == "ZoneNumLoopItem")
            {
                // Moving a loop to another number can change which zone holds the selected Sh and
                // the selected wireless sensor, so both are located again.
                if (selectedSh != null) selectedSh.Locate = new Finder().StaffInZone(ZoneCollection, selectedSh);
                if (Wireless.SelectedWrlsSens != null) Wireless.SelectedWrlsSens.Locate = new Finder().StaffInZone(ZoneCollection, Wireless.SelectedWrlsSens);
            }

            // Device-data, numbering and Active changes do not mark the zone block; every other
            // loop property marks the block of the owning zone, not of the selected zone.
            if (e.PropertyName != "SensModel"
                && e.PropertyName != "NumChanals"
                && e.PropertyName != "LoopNumPP"
                && e.PropertyName != "ZoneNumLoopItem"
                && e.PropertyName != "Active"
                )
                spy.TurnOnBlockItem(BlockCollection, Blocks.Zone, ZoneCollection[e.Item.CurrentZoneInd].TitleInd);
            
            ZoneCollection[e.Item.CurrentZoneInd].ZoneLoopCollection.ItemPropertyChanged += ZoneLoopCollection_ItemPropertyChanged;
        }
        #endregion
        
        /// <summary>
        /// Keeps the real selection in step with the virtual-part browser. Choosing a virtual zone
        /// or output selects the real item at its RealIndex.
        /// </summary>
        private void VirtualPartCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<VirtualPartItem> e)
        {
            Debug.WriteLine("*** ИЗМЕНЕНИЕ VirtualPartCollection_Item *** " + e.PropertyName);
            if (e.PropertyName == "CurrentVirtualZone")
            {
                if (CurrentVirtualPart.CurrentVirtualZone != null)
                {
                    // RealIndex is used directly as an index into ZoneCollection, and the first
                    // loop of that zone becomes the selected loop before the loops are rebuilt.
                    SelectedZone = ZoneCollection[CurrentVirtualPart.CurrentVirtualZone.RealIndex]; 
                    SelectedZone.SelectedZoneLoop = SelectedZone.ZoneLoopCollection[0];
                    ZoneLoopSetup( false);
                }
            }
            if (e.PropertyName == "CurrentVirtualOut")
            {
                if (CurrentVirtualPart.CurrentVirtualOut != null)
                    SelectedOut = OutCollection[CurrentVirtualPart.CurrentVirtualOut.RealIndex];
            }
        }

        /// <summary>
        /// Handles edits to a module. The three workspace and tech-item properties return at once,
        /// without marking the module block.
        /// </summary>
        private void ModCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<ModItem> e)
        {

            if (e.PropertyName == "ModulTehWorkspace") return;
            if (e.PropertyName == "ModulTechItems") return;
            if (e.PropertyName == "ModulTechItemsView") return;

            spy.TurnOnBlockItem(BlockCollection, Blocks.Mod, e.Item.TitleInd);

            // Local outputs list only active modules whose internal inputs and outputs are
            // enabled, so any of these three changes rebuilds every active output's location list
            // after SetMod.
            if (e.PropertyName == "ModTypeInd" || e.PropertyName == "Active" || e.PropertyName == "InternalInOutsEnabled")
            {
                e.Item.SetMod();
                OutCollectionCompose();
            }
            // Only turning the internal inputs and outputs on assigns a free device section;
            // turning them off leaves the module's current index as it is.
            if ((e.PropertyName == "InternalInOutsEnabled")&&(e.Item.InternalInOutsEnabled))
            {
                OnModuleInOutUseChanged(e.Item);
            }

        }

        /// <summary>
        /// Handles edits to an Sh item. It works out fire thresholds, the scheme picture, resistor
        /// thresholds and resistor values, and returns at once when no Sh is selected.
        /// </summary>
        private void ShCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<ShItem> e)
        {
            if (selectedSh == null) return;
            // Locate is written from the zone-loop handler when loops are renumbered; excluding it
            // here keeps that relocation from marking the Sh block.
            if (e.PropertyName != "Locate")
            {
                spy.TurnOnBlockItem(BlockCollection, Blocks.Sh, e.Item.TitleInd);
            }

            // The collection handler stays detached until the end, because the steps below write
            // back into e.Item. Every early return below must attach it again.
            ShCollection.ItemPropertyChanged -= ShCollection_ItemPropertyChanged;
            
            if (e.PropertyName == "Active")
            {
                if (SelectedZone != null)
                {
                    Debug.WriteLine("*** ИЗМЕНЕНИЕ ShCollection_ItemPropertyChanged Active *** " + e.PropertyName);
                    // An Sh that is switched on or off changes what the selected loop holds, so
                    // the loop is described and composed, then set up in full again.
                    ZoneLoopDescription(SelectedZone.SelectedZoneLoop);
                    ZoneLoopCompose(SelectedZone, SelectedZone.SelectedZoneLoop, false);
                    ZoneLoopSetup(false);
                }
                
            }
            if (e.PropertyName == "ShPreTypeInd" || e.PropertyName == "ShTypeInd")
            {
                if (SelectedZone != null)
                {
                    ZoneLoopDescription(SelectedZone.SelectedZoneLoop);
                }
            }

            // The thresholds are the nominal resistance plus and minus DeviationSingle percent.
            // For example, ResSingle "10000" with deviation 20 gives a top of 12000 and a bottom
            // of 8000. If ResSingle does not parse, nothing is changed.
            if (e.PropertyName == "DeviationSingle")
            {
                double norm;
                if (double.TryParse(e.Item.ResSingle, out norm))
                {
                    ushort topThr = (ushort)((norm + norm * e.Item.DeviationSingle * 0.01));
                    ushort botThr = (ushort)(norm - norm * e.Item.DeviationSingle * 0.01);
                    // For example, 16000 with deviation 20 gives 19200, which is above 18000. The
                    // dialog is shown, the handler is attached again and neither threshold is
                    // written.
                    if (topThr > 18000)
                    {
                        new DialogMessage("Слишком большое сопротивление верхнего порога").ShowDialog();
                        ShCollection.ItemPropertyChanged += ShCollection_ItemPropertyChanged;
                        return;
                    }
                    if (botThr <= 0)
                    {
                        new DialogMessage("Слишком малое сопротивление нижнего порога").ShowDialog();
                        ShCollection.ItemPropertyChanged += ShCollection_ItemPropertyChanged;
                        return;
                    }
                    // Both thresholds are written only after both checks have passed, so a
                    // rejected deviation leaves the old pair unchanged.
                    e.Item.BotThrSingle = botThr.ToString();
                    e.Item.TopThrSingle = topThr.ToString();
                }
            }
            if (e.PropertyName == "ShPreTypeInd" || e.PropertyName == "ShTypeInd" || e.PropertyName == "IsSeriesSchem"
                || e.PropertyName == "Active" || e.PropertyName == "ShSingleOpenClose"
                || e.PropertyName == "ShSingleSimple" || e.PropertyName == "LoopNormal1Ind"
                || e.PropertyName == "LoopNormal2Ind")
            {
                // Fire thresholds are set before the scheme is chosen. Only a change of ShTypeInd
                // resets the pre-type to index 0, because the old index belongs to the list of the
                // old type.
                SetThFire(e.Item);
                if (e.PropertyName == "ShTypeInd") SetShScheme(e.Item, true);
                else SetShScheme(e.Item);
            }

            if (e.PropertyName == "R0HandInd" )
            {
                SetShScheme(e.Item);
            }

            if (e.PropertyName == "R0Item"  )
            {
                // R0Item holds the description text of an E24 value, and the matching enum value
                // is looked up from that text.
                e.Item.R0Hand = EnumHelper.GetValueFromDescription<E24>(e.Item.R0Item);
            }

            if (e.PropertyName == "R1Item" || e.PropertyName == "R2Item" )
            {
                // Either resistor change recomputes both R1Hand and R2Hand from their current
                // description texts.
                e.Item.R1Hand = EnumHelper.GetValueFromDescription<E24>(e.Item.R1Item);
                e.Item.R2Hand = EnumHelper.GetValueFromDescription<E24>(e.Item.R2Item);
            }
            ShCollection.ItemPropertyChanged += ShCollection_ItemPropertyChanged;

        }

        /// <summary>
        /// Sets the default low and high thresholds as strings for fire loops only. Other loop
        /// types, and fire pre-types not listed here, keep their current ThrL and ThrH.
        /// </summary>
        private void SetThFire(ShItem sh)
        {
            switch ((LoopType)sh.ShTypeInd)
            {
                case LoopType.LoopFire:
                    switch ((LoopPreTypeFire)sh.ShPreTypeInd)
                    {
                        case LoopPreTypeFire.LoopFireHeat2Th:
                            sh.ThrL = "9200"; sh.ThrH = "11200";
                            break;
                        case LoopPreTypeFire.LoopFireHeat1Th:
                            sh.ThrL = "0"; sh.ThrH = "6000";
                            break;
                        case LoopPreTypeFire.LoopFireSmoke2Th:
                            sh.ThrL = "1000"; sh.ThrH = "2000";
                            break;
                        case LoopPreTypeFire.LoopFireSmoke1Th:
                            sh.ThrL = "0"; sh.ThrH = "1000";
                            break;
                        case LoopPreTypeFire.LoopFireSmokeHeat1Th:
                            sh.ThrL = "1850"; sh.ThrH = "10000";
                            break;
                        case LoopPreTypeFire.LoopFireManual:
                            sh.ThrL = "0"; sh.ThrH = "1000";
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Chooses the pre-type list, the editor control and the scheme picture for an Sh from its
        /// loop type and pre-type. indToNil resets the pre-type to 0; otherwise the current index
        /// is kept.
        /// </summary>
        private void SetShScheme(ShItem sh, bool indToNil = false )
        {
            int shPreTypeIndCurrent;
            switch ((LoopType)sh.ShTypeInd)
            {

                #region switch (LoopType.LoopGuard)
                case LoopType.LoopGuard:
                    // The pre-type index is read before the pre-type list is replaced and written
                    // back afterwards (or 0), so the selection is restated against the new list.
                    shPreTypeIndCurrent= sh.ShPreTypeInd;
                    sh.ShPreTypeItems = EnumHelper.StringsFromEnum<LoopPreTypeDoubl>();
                    sh.ShPreTypeInd = indToNil ? 0 : shPreTypeIndCurrent;
                    switch ((LoopPreTypeDoubl)sh.ShPreTypeInd)
                    {
                        case LoopPreTypeDoubl.LoopGuardSingl:
                            // The editor control is looked up by key in userControls: shSingle,
                            // shDouble or shFire.
                            sh.ShWorkspace = userControls["shSingle"];
                            // ShSingleOpenClose 0 or 1 together with ShSingleSimple picks one of
                            // four pictures. Any other value of ShSingleOpenClose leaves the
                            // current picture unchanged.
                            if (sh.ShSingleOpenClose == 0 && sh.ShSingleSimple == false)
                                sh.SchemeImage = SchemeImages.GuardSingleClose;
                            if (sh.ShSingleOpenClose == 0 && sh.ShSingleSimple == true)
                                sh.SchemeImage = SchemeImages.GuardSingleCloseSimple;
                            if (sh.ShSingleOpenClose == 1 && sh.ShSingleSimple == false)
                                sh.SchemeImage = SchemeImages.GuardSingleOpen;
                            if (sh.ShSingleOpenClose == 1 && sh.ShSingleSimple == true)
                                sh.SchemeImage = SchemeImages.GuardSingleOpenSimple;
                            break;
                        case LoopPreTypeDoubl.LoopGuardDoubl:
                            sh.ShWorkspace = userControls["shDouble"];
                            if (sh.IsSeriesSchem)
                            {
                                
                                // The first normal state (0 or 1) and the second (false or true)
                                // pick one of four series pictures, and HasR0 false picks the NoR
                                // form of that picture.
                                if(sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == false) 
                                    sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleSeriesCloseCloseNoR : SchemeImages.GuardDoubleSeriesCloseClose;
                                else if(sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == false) 
                                        sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleSeriesOpenCloseNoR : SchemeImages.GuardDoubleSeriesOpenClose;
                                else if(sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == true) 
                                            sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleSeriesCloseOpenNoR : SchemeImages.GuardDoubleSeriesCloseOpen;
                                else if(sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == true) 
                                                sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleSeriesOpenOpenNoR : SchemeImages.GuardDoubleSeriesOpenOpen;
                                                
                                // The choices for R1 and R2 depend on the wiring: series uses the
                                // ranges R5k6 to R9k1 and R3k6 to R5k6, while parallel, below,
                                // uses R5k6 to R12k0 and R3k6 to R7k5.
                                sh.R1Items = EnumHelper.StringsFromEnum<E24>(E24.R5k6, E24.R9k1);
                                sh.R2Items = EnumHelper.StringsFromEnum<E24>(E24.R3k6, E24.R5k6);
                            }
                            else
                            {
                                                        if(sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == false) 
                                    sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleParallelCloseCloseNoR : SchemeImages.GuardDoubleParallelCloseClose;
                                else if(sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == false) 
                                        sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleParallelOpenCloseNoR : SchemeImages.GuardDoubleParallelOpenClose;
                                else if(sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == true) 
                                            sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleParallelCloseOpenNoR : SchemeImages.GuardDoubleParallelCloseOpen;
                                else if(sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == true) 
                                                sh.SchemeImage = sh.HasR0 == false ? SchemeImages.GuardDoubleParallelOpenOpenNoR : SchemeImages.GuardDoubleParallelOpenOpen; 
                                                
                                sh.R1Items = EnumHelper.StringsFromEnum<E24>(E24.R5k6, E24.R12k0);
                                sh.R2Items = EnumHelper.StringsFromEnum<E24>(E24.R3k6, E24.R7k5);
                            }
                            break;
                        // A pre-type index outside the guard list falls back to the single editor
                        // and the single-close picture.
                        default:
                            sh.ShWorkspace = userControls["shSingle"];
                            sh.SchemeImage = SchemeImages.GuardSingleClose;
                            break;
                    }
                    break;
                #endregion
                #region switch (LoopType.LoopFire)
                case LoopType.LoopFire:
                    shPreTypeIndCurrent = sh.ShPreTypeInd;
                    sh.ShPreTypeItems = EnumHelper.StringsFromEnum<LoopPreTypeFire>();
                    sh.ShPreTypeInd = indToNil ? 0 : shPreTypeIndCurrent;
                    // Every fire pre-type uses the same fire editor; only the picture depends on
                    // the pre-type.
                    sh.ShWorkspace = userControls["shFire"];
                    switch ((LoopPreTypeFire)sh.ShPreTypeInd)
                    {
                        case LoopPreTypeFire.LoopFireHeat2Th:
                            sh.SchemeImage = SchemeImages.FireDoubleHeat;
                            break;
                        case LoopPreTypeFire.LoopFireHeat1Th:
                            sh.SchemeImage = SchemeImages.FireSingleHeat;
                            break;
                        case LoopPreTypeFire.LoopFireSmoke2Th:
                            sh.SchemeImage = SchemeImages.FireDoubleSmoke;
                            break;
                        case LoopPreTypeFire.LoopFireSmoke1Th:
                            sh.SchemeImage = SchemeImages.FireSingleSmoke;
                            break;
                        case LoopPreTypeFire.LoopFireSmokeHeat1Th:
                            sh.SchemeImage = SchemeImages.FireCombine;
                            break;
                        case LoopPreTypeFire.LoopFireManual:
                            sh.SchemeImage = SchemeImages.FireManualBut;
                            break;
                        default:
                            sh.SchemeImage = SchemeImages.FireDoubleSmoke;
                            break;
                    }
                    break;
                #endregion
                #region switch (LoopType.LoopTechno)
                // Technical loops follow the guard layout, but their double variants have no NoR
                // pictures and do not set the R1 and R2 lists.
                case LoopType.LoopTechno:
                    shPreTypeIndCurrent = sh.ShPreTypeInd;
                    sh.ShPreTypeItems = EnumHelper.StringsFromEnum<LoopPreTypeTeh>();
                    sh.ShPreTypeInd = indToNil ? 0 : shPreTypeIndCurrent;
                    switch ((LoopPreTypeTeh)sh.ShPreTypeInd)
                    {
                        case LoopPreTypeTeh.LoopTechnoSingl:
                            sh.ShWorkspace = userControls["shSingle"];
                            if (sh.ShSingleOpenClose == 0 && sh.ShSingleSimple == false)
                                sh.SchemeImage = SchemeImages.TechSingleClose;
                            if (sh.ShSingleOpenClose == 0 && sh.ShSingleSimple == true)
                                sh.SchemeImage = SchemeImages.GuardSingleCloseSimple;
                            if (sh.ShSingleOpenClose == 1 && sh.ShSingleSimple == false)
                                sh.SchemeImage = SchemeImages.TechSingleOpen;
                            if (sh.ShSingleOpenClose == 1 && sh.ShSingleSimple == true)
                                sh.SchemeImage = SchemeImages.TechSingleOpenSimple;
                            break;
                        case LoopPreTypeTeh.LoopTechnoDoubl:
                            sh.ShWorkspace = userControls["shDouble"];
                            if (sh.IsSeriesSchem)
                            {
                                if (sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == false)
                                    sh.SchemeImage = SchemeImages.GuardDoubleSeriesCloseClose;
                                else if (sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == false)
                                    sh.SchemeImage = SchemeImages.GuardDoubleSeriesOpenClose;
                                else if (sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == true)
                                    sh.SchemeImage = SchemeImages.GuardDoubleSeriesCloseOpen;
                                else if (sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == true)
                                    sh.SchemeImage = SchemeImages.GuardDoubleSeriesOpenOpen;
                            }
                            else
                            {
                                if (sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == false)
                                    sh.SchemeImage = SchemeImages.GuardDoubleParallelCloseClose;
                                else if (sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == false)
                                    sh.SchemeImage = SchemeImages.GuardDoubleParallelOpenClose;
                                else if (sh.LoopNormal1Ind == 0 && sh.LoopNormal2Ind == true)
                                    sh.SchemeImage = SchemeImages.GuardDoubleParallelCloseOpen;
                                else if (sh.LoopNormal1Ind == 1 && sh.LoopNormal2Ind == true)
                                    sh.SchemeImage = SchemeImages.GuardDoubleParallelOpenOpen;
                            }
                            break;
                        default:
                            sh.ShWorkspace = userControls["shSingle"];
                            sh.SchemeImage = SchemeImages.GuardSingleClose;
                            break;
                    }
                    break;
                #endregion
            }
        }
        

        /// <summary>
        /// Refreshes the description text of every active output; inactive outputs keep their old
        /// text.
        /// </summary>
        private void OutCollectionDescription()
        {
            foreach (OutItem itemOut in OutCollection)
            {
                if (itemOut.Active)
                {
                    OutDescription(itemOut);
                }
            }
        }

        /// <summary>
        /// Builds the SensModel text that shows what an output is bound to. The location entry
        /// added first in wireless lists, or an unparsable location, leaves the text empty.
        /// </summary>
        private void OutDescription(OutItem currentOut)
        {
            if (currentOut == null) return;
            if (currentOut.LocationFirstItem == "Нет")
            {
                currentOut.SensModel = "";
            }
            else
            {
                currentOut.SensModel = "";
                int currentLocationFirstItem;
                // TypeOut is cast through byte before it is compared with OutType.
                switch ((OutType)(byte)currentOut.TypeOut)
                {
                    case OutType.Wireless:
                        if (int.TryParse(currentOut.LocationFirstItem, out currentLocationFirstItem))
                        {
                            foreach (WrlsSensItem wrlsSens in wireless.WrlsSensCollection)
                            {
                                int titleInd;
                                if (int.TryParse(wrlsSens.TitleInd, out titleInd))
                                {
                                    if (titleInd == currentLocationFirstItem)
                                    {
                                        try
                                        {
                                            // The occupancy key joins a prefix, the location and
                                            // the sub-location index. For example, sensor "3" with
                                            // sub-index 1 gives "wrls31". Any exception from the
                                            // check leaves the text empty.
                                            currentOut.SensModel = "Датчик: " + wrlsSens.SensType + new Verification().BusyOut("wrls" + currentOut.LocationFirstItem + currentOut.LocationSecondIndex, OutCollection);
                                        }
                                        catch (Exception)
                                        {
                                            currentOut.SensModel = "";
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case OutType.Local:
                        if (int.TryParse(currentOut.LocationFirstItem, out currentLocationFirstItem))
                        {
                            try
                            {
                                // Local outputs use the "local" prefix, so module "2" with
                                // sub-index 0 gives "local20", and no sensor text is added.
                                currentOut.SensModel = new Verification().BusyOut("local" + currentOut.LocationFirstItem + currentOut.LocationSecondIndex, OutCollection);
                            }
                            catch (Exception)
                            {
                                currentOut.SensModel = "";
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the location choices of every active output without resetting what is selected.
        /// </summary>
        private void OutCollectionCompose()
        {
            foreach (OutItem itemOut in OutCollection)
            {
                if (itemOut.Active)
                {
                    OutCompose(itemOut);
                }
            }
        }

        /// <summary>
        /// Gives the module the lowest device section index from 1 to MaxDev - 1 that no other
        /// module uses. For example, if 1 and 2 are taken it gets 3; if all are taken its index
        /// stays unchanged.
        /// </summary>
        private void OnModuleInOutUseChanged(ModItem Curitem)
        {
            for (byte i = 1; i < CurrentDevice.MaxDev; i++)
            {
                if (!ModIndexIsBusy( Curitem, i))
                {
                    Curitem.Config.DeviceSectionIndex = i;
                    break;
                }
            }
        }
        /// <summary>
        /// Returns true as soon as another active module, other than the one with ID 1, already
        /// holds CurIdx.
        /// </summary>
        private bool ModIndexIsBusy(ModItem Curitem, int CurIdx)
        {
            foreach (ModItem item in ModCollection)
            {
                if (!item.Active)
                {
                    continue;
                }
                if (item == Curitem)
                {
                    continue; //Чтобы не обломать самого себя
                }
                if(item.ID==1)
                {
                    continue;//Не обламываем контроллер
                }
                if(item.Config.DeviceSectionIndex==CurIdx)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Rebuilds the list of places an output can be bound to, then its sub-locations and its
        /// control flag, in that order, because each step reads the selection left by the one
        /// before it.
        /// </summary>
        private void OutCompose(OutItem currentOut, bool resetCurrentItem = false)
        {
            if (currentOut == null) return;
            // The list is cleared first, so an output type other than Local or Wireless ends up
            // with an empty list.
            currentOut.LocationFirstItems.Clear();
	        switch ((OutType)(byte)currentOut.TypeOut)
	        {
	            case OutType.Local:

	                foreach (ModItem item in ModCollection)
	                {
	                    if (item.Active)
	                    {


	                        if (item.InternalInOutsEnabled)
	                        {
	                            // Local entries are titled with the module's TitleInd, which the
	                            // helpers below parse as a 1-based index into ModCollection.
	                            currentOut.LocationFirstItems.Add(new Model.Out.OutLocItem(item.TitleInd, item.ModTypeName));
	                        }
	                    }
	                }

	                break;
	            case OutType.Wireless:
	                // Wireless lists always start with this entry, which OutDescription treats as
	                // having no sensor.
	                currentOut.LocationFirstItems.Add(new Model.Out.OutLocItem("Нет", ""));
	                foreach (WrlsSensItem wrlsSens in wireless.WrlsSensCollection)
	                {
	                    if (wrlsSens.Active)
	                    {
	                        currentOut.LocationFirstItems.Add(new Model.Out.OutLocItem(wrlsSens.TitleInd, wrlsSens.Description));
	                    }
	                }
	                break;
	        }
	        
            // With reset, the first entry becomes the selection, which for wireless is the entry
            // meaning no sensor.
            if (resetCurrentItem && currentOut.LocationFirstItems.Count > 0) currentOut.LocationFirstItem = currentOut.LocationFirstItems[0].Title;
            OutSubCompose(currentOut, resetCurrentItem);
            OutCtrlCompose(currentOut);
        }

        /// <summary>
        /// Fills the sub-location choices. For a Local output these are the output names of the
        /// chosen module; for a Wireless output they are the sensor's two outputs.
        /// </summary>
        private void OutSubCompose(OutItem currentOut, bool resetCurrentItem = false)
        {
            if (currentOut == null) return;
            currentOut.LocationSecondItems.Clear();
            switch ((OutType)(byte)currentOut.TypeOut)
            {
                case OutType.Local:
                    // адрес выхода на модуле:
                    //выход 1/2
                    int currentLocationFirstItem;
                    if (int.TryParse(currentOut.LocationFirstItem, out currentLocationFirstItem))
                    {
                        // The location title is 1-based: module "3" reads ModCollection[2]. A
                        // title that does not parse leaves the list empty.
                        currentOut.LocationSecondItems = EnumHelper.StringsFromEnum(ModCollection[currentLocationFirstItem - 1].OutNames);
                    }
                    break;
                case OutType.Wireless:
                    // индекс выхода датчика 0/1
                    currentOut.LocationSecondItems = new ObservableCollection<string> {"1", "2"};
                    break;
            }
            // With reset, the first sub-location becomes the selection.
            if (resetCurrentItem && currentOut.LocationSecondItems.Count > 0) currentOut.LocationSecondIndex = 0;
        }
        
        /// <summary>
        /// Only Local outputs bound to a module that parses get IsEnabledFaultOut; for other
        /// outputs the flag is left unchanged.
        /// </summary>
        private void OutCtrlCompose(OutItem currentOut)
        {
            if ((OutType)(byte)currentOut.TypeOut == OutType.Local)
            {
                int currentLocationFirstItem;
                if (int.TryParse(currentOut.LocationFirstItem, out currentLocationFirstItem))
                {
                    // Asks the chosen module, by the currently selected sub-location index, so
                    // this has to run after OutSubCompose.
                    currentOut.IsEnabledFaultOut = ModCollection[currentLocationFirstItem - 1].GetAmbient(currentOut.LocationSecondIndex);
                }
            }
        }

        /// <summary>
        /// Sets the pre-type choices for the zone's type; a type not listed here keeps its old
        /// list.
        /// </summary>
        private void ZoneCompose(ZoneItem currentZone, bool resetCurrentItem = false)
        {
            if (currentZone == null) return;
            switch ((ZoneType)currentZone.ZoneTypeInd)
            {
                case ZoneType.ZoneTypeGuard:// Охранная
                    currentZone.ZonePreTypeItems = EnumHelper.StringsFromEnum<ZoneGuardType>();
                    break;
                case ZoneType.ZoneTypeFire:// Пожарная 
                    currentZone.ZonePreTypeItems = EnumHelper.StringsFromEnum<ZoneFireType>();
                    break;
                case ZoneType.ZoneTypeTechno:// Техническая 
                    currentZone.ZonePreTypeItems = EnumHelper.StringsFromEnum<ZoneTechnoType>();
                    break;
            }
            // With reset, the pre-type goes back to 0 because the old index referred to the
            // previous list.
            if (resetCurrentItem) currentZone.ZonePreTypeInd = 0;
        }

        /// <summary>
        /// Rebuilds, for each active user, the list of alarm-button sensors they may choose from
        /// and sets their selection. It returns without changes when there is no wireless data.
        /// </summary>
        private void UserSensCompose(ItemObservableCollection<UserItem> userCollect)
        {
            if(wireless == null) return;
            if(wireless.WrlsSensCollection == null) return;
            Verification verification = new Verification();
            foreach (UserItem itemUser in userCollect)
            {
                if (itemUser.Active)
                {
                    WrlsSensItem currentSens = itemUser.SensIndItem;
                    itemUser.SensIndItems.Clear();
                    // NoItem is always the first choice, so a user can be left without a button.
                    itemUser.SensIndItems.Add(NoItem);
                    WrlsSensItem sensWithKTS0 = NoItem;
                    foreach (var wrlsSens in wireless.WrlsSensCollection)
                    {
                        if (wrlsSens.Active)
                        {
                            // Only active sensors in the ws_kts category are offered. A sensor for
                            // which IsAlertButBusy returns 1 or more for this user is left out.
                            if (wrlsSens.SensCategory != (ushort)ModelRaw.SensCategory.ws_kts) continue;
                            int userId = verification.IsAlertButBusy(wrlsSens.TitleInd, itemUser, userCollect);
                            if (userId < 1)
                            {
                                if (itemUser.KTSid > 0)
                                {
                                    // When KTSid is above 0, the last free button found becomes
                                    // the selection unless the previous button is still free.
                                    // Otherwise the selection falls back to NoItem.
                                    sensWithKTS0 = wrlsSens;
                                }
                                itemUser.SensIndItems.Add(wrlsSens);
                            }
                        }
                    }
                    // For example, with free buttons A and B and a KTSid above 0, B would be
                    // chosen, but if A was already selected and is still in the list, A is kept.
                    if (currentSens != null && currentSens != NoItem && itemUser.SensIndItems.Contains(currentSens)) sensWithKTS0 = currentSens;
                    // The handler is detached while the selection is written, so this assignment
                    // does not start a user change; the description is then refreshed directly.
                    userCollect.ItemPropertyChanged -= UserCollection_ItemPropertyChanged;
                    itemUser.SensIndItem = sensWithKTS0;
                    userCollect.ItemPropertyChanged += UserCollection_ItemPropertyChanged;
                    UserSensDescription(itemUser);
                }
            }
        }
    }
}
