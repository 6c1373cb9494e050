using System;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
	/// <summary>
	/// Синхронизирует КЛЮЧ в сыром конфиге и объекте ШС из модели
	/// </summary>
	public class ShSync : ISync
	{
		private readonly ItemObservableCollection<ShItem> shModel; // указатель на модель "ШС"
		private readonly Configuration Conf = Configuration.Instance();


		/// <summary>
		/// Anything that is not an ItemObservableCollection&lt;ShItem&gt; leaves shModel null, so
		/// GetBlock and PutBlock then throw on enumeration.
		/// </summary>
		public ShSync(object shModel)
		{
			this.shModel = shModel as ItemObservableCollection<ShItem>; // приведение к типу
		}


		public void GetBlock()
		{
			foreach (var vShItem in shModel)
			{
				Get(vShItem);
			}
		}


		public void PutBlock()
		{
			foreach (var vLoopItem in shModel)
			{
				Put(vLoopItem);
			}
		}


		private void Get(ShItem sh)
		{
			// A "---" title marks a row with no loop number, so it is skipped rather than parsed.
			if (sh.TitleInd == "---") return;

			// Titles are 1-based, so title "1" maps to Loop[0] and LoopUnion[0].
			int no = int.Parse(sh.TitleInd) - 1; // номер ШС


			// Active is inferred only from the loop ID; any other ID reads as inactive.
			sh.Active = (Conf.Loop[no].LoopID == Const.ID_LOOP_LOCAL); // загрузка состояния

			// pack holds the type in bits 0-2 and the subtype in bits 3-7, so a pack of 0x0A gives
			// type 2, subtype 1.
			sh.ShTypeInd = Conf.Loop[no].pack & 7; // [0:2] нормальный/пожар/техно
			sh.ShPreTypeInd = (Conf.Loop[no].pack >> 3) & 0x1f; // [3:7] подтип

			switch ((LoopType)sh.ShTypeInd) // тип ШС
			{
				case LoopType.LoopGuard: // охрана
					if (sh.ShPreTypeInd == 0) // подтип "Глухой ШС"
					{
						// LoopUnion[no] is reinterpreted by type: the same bytes become
						// GuardSinglConf, GuardDoublConf, FireConf or TechnoConf depending on
						// pack.
						Conf.GuardSing = Serializer.FromRaw<GuardSinglConf>(Conf.LoopUnion[no]);

						sh.BotThrSingle = Conf.GuardSing.GSinglLoopThrLo.ToString(); // нижн порог ШС (2 байта)
						sh.TopThrSingle = Conf.GuardSing.GSinglLoopThrHi.ToString(); // верхн порог ШС (2 байта)

						sh.ResSingle   = Conf.GuardSing.GSingLoopResist.ToString(); // событ сопр (2 байта)
						// Times are stored in tenths of a second, so a raw 25 shows as "2.5".
						sh.TimeASingle = (Conf.GuardSing.GuardLoopWork / 10D).ToString(); // время устан в тревогу (1 байт)
						sh.TimeRSingle = (Conf.GuardSing.GuardLoopRestore / 10D).ToString(); // время перех в норму (1 байт)

						// норм уров сработ ДРУГОГО ШС (1 байт)
						sh.DeviationSingle = Conf.GuardSing.GSinglLoopThrNom;

						sh.ShSingleTamper = Convert.ToBoolean(Conf.GuardSing.packGSC & 1); // [0] вкл/выкл тампер
						sh.ShSingleOpenClose = (Conf.GuardSing.packGSC >> 1) & 1; // [1:1] нагр.резис/бесконт
						sh.ShSingleSimple = !Convert.ToBoolean((Conf.GuardSing.packGSC >> 2) & 1); // [2] шунтир рез
					} else
					{
						Conf.GuardDoubl = Serializer.FromRaw<GuardDoublConf>(Conf.LoopUnion[no]);
						RetreiveDouble(sh);
					}
					break;

				case LoopType.LoopFire: // пожар
					Conf.Fire = Serializer.FromRaw<FireConf>(Conf.LoopUnion[no]);

					sh.ThrL = Conf.Fire.FLoopThrL.ToString(); // нижн порог ШС (2 байта)
					sh.ThrH = Conf.Fire.FLoopThrH.ToString(); // верхн порог ШС (2 байта)

					sh.TimeFireA = (Conf.Fire.FireTimeWork / 10D).ToString(); // время устан в тревогу (1 байт)
					sh.TimeFireR = (Conf.Fire.FireTimeRestore / 10D).ToString(); // время перех в норму (1 байт)

					sh.TimeBranchFail = (Conf.Fire.FireTimeBranchFail / 10D).ToString(); // время отказа шлейфа (1 байт)

					sh.ReGetDelay = Conf.Fire.FireTimeReSetting; // время повторной выдачи тревог (1 байт)
					// A zero re-send delay is what means re-sending is off; there is no separate
					// flag.
					sh.ReGet = (sh.ReGetDelay == 0 ? 0 : 1) != 0;

					sh.WarningDelay = Conf.Fire.FireTimeBranchFire;
					break;

				case LoopType.LoopTechno: // техно
					if (sh.ShPreTypeInd != 0)
					{
						Conf.GuardDoubl = Serializer.FromRaw<GuardDoublConf>(Conf.LoopUnion[no]);
						RetreiveDouble(sh);
						break;
					}
					Conf.Tech = Serializer.FromRaw<TechnoConf>(Conf.LoopUnion[no]);

					sh.BotThrSingle = Conf.Tech.GSinglLoopThrLo.ToString(); // нижн порог ШС (2 байта)
					sh.TopThrSingle = Conf.Tech.GSinglLoopThrHi.ToString(); // верхн порог ШС (2 байта)

					sh.ResSingle   = Conf.Tech.GSingLoopResist.ToString(); // событ сопр (2 байта)
					sh.TimeASingle = (Conf.Tech.GuardLoopWork / 10D).ToString(); // время устан в тревогу (1 байт)
					sh.TimeRSingle = (Conf.Tech.GuardLoopRestore / 10D).ToString(); // время перех в норму (1 байт)

					// норм уров сработ ДРУГОГО ШС (1 байт)
					sh.DeviationSingle = Conf.Tech.GSinglLoopThrNom;

					sh.ShSingleTamper = Convert.ToBoolean(Conf.Tech.packGSC & 1); // [0] вкл/выкл тампер
					sh.ShSingleOpenClose = (Conf.Tech.packGSC >> 1) & 1; // [1:1] нагр.резис/бесконт
					sh.ShSingleSimple = !Convert.ToBoolean((Conf.Tech.packGSC >> 2) & 1); // [2] шунтир рез
					break;
			}
		}


		/// <summary>
		/// Put rebuilds the whole pack byte, so the subtype must fit in 5 bits or it spills past
		/// bit 7 and is cut off by the byte cast.
		/// </summary>
		public void Put(ShItem sh)
		{
			if (sh.TitleInd == "---") return;

			int no = int.Parse(sh.TitleInd) - 1; // номер ШС


			if (sh.Active) // если задействован
			{
				Conf.Loop[no].LoopID = Const.ID_LOOP_LOCAL; // тип шлейфа
				Conf.Loop[no].pack   = 0x00;
				Conf.Loop[no].pack  |= (byte)sh.ShTypeInd; // [0:2] тип ШС
				Conf.Loop[no].pack  |= (byte)(sh.ShPreTypeInd << 3); // [3:7] подтип ШС

				switch ((LoopType)sh.ShTypeInd) // тип ШС
				{
					case LoopType.LoopGuard: // охрана
						if (sh.ShPreTypeInd == 0) // подтип "Глухой ШС"
						{
							// A failed TryParse still writes 0 to the out field, so non-numeric
							// text becomes a zero threshold rather than keeping the old value.
							ushort.TryParse(sh.BotThrSingle, out Conf.GuardSing.GSinglLoopThrLo); // нижн порог ШС (2 байта)
							ushort.TryParse(sh.TopThrSingle, out Conf.GuardSing.GSinglLoopThrHi); // верхн порог ШС (2 байта)

							ushort.TryParse(sh.ResSingle, out Conf.GuardSing.GSingLoopResist); // событ сопр (2 байта)
							// Times are multiplied by 10 and cast to byte without checking, so
							// anything above 25.5 s wraps; 30 s becomes 300 and is stored as 44.
							if (double.TryParse(sh.TimeASingle, out var timeA)) Conf.GuardSing.GuardLoopWork = (byte)(timeA * 10); // время устан в тревогу (1 байт)
							if (double.TryParse(sh.TimeRSingle, out var timeR)) Conf.GuardSing.GuardLoopRestore = (byte)(timeR * 10); // время перех в норму (1 байт)

							// норм уров сработ ДРУГОГО ШС (1 байт)
							Conf.GuardSing.GSinglLoopThrNom = (byte)sh.DeviationSingle;

							// Only bits 0-2 are cleared, so the upper bits of packGSC keep
							// whatever was last loaded into this shared struct.
							Conf.GuardSing.packGSC &= 0b1111_1000;
							Conf.GuardSing.packGSC |= Convert.ToByte(sh.ShSingleTamper); // [0] вкл/выкл тампер
							Conf.GuardSing.packGSC |= (byte)(Convert.ToByte(sh.ShSingleOpenClose) << 1); // [1:1] нагр.резис/бесконт
							Conf.GuardSing.packGSC |= (byte)(Convert.ToByte(!sh.ShSingleSimple) << 2); // [2] шунтир рез

							Conf.LoopUnion[no] = Serializer.ToRaw(Conf.GuardSing); // копия структуры в сырые данные
						} else
						{
							// CalcDouble reads HasR0 and other fields from Conf.GuardDoubl as they
							// were last loaded, so the previous Get for this loop affects the
							// result.
							CalcDouble(sh);
							Conf.LoopUnion[no] = Serializer.ToRaw(Conf.GuardDoubl); // копия структуры в сырые данные
						}
						break;

					case LoopType.LoopFire: // пожар
						ushort.TryParse(sh.ThrL, out Conf.Fire.FLoopThrL); // нижн порог ШС (2 байта)
						ushort.TryParse(sh.ThrH, out Conf.Fire.FLoopThrH); // верхн порог ШС (2 байта)

						if (double.TryParse(sh.TimeFireA, out var drFireA)) Conf.Fire.FireTimeWork = (byte)(drFireA * 10); // время устан в тревогу (1 байт)
						if (double.TryParse(sh.TimeFireR, out var drFireR)) Conf.Fire.FireTimeRestore = (byte)(drFireR * 10); // время перех в норму (1 байт)

						if (double.TryParse(sh.TimeBranchFail, out var drBrFail)) Conf.Fire.FireTimeBranchFail = (byte)(drBrFail * 10); // время отказа шлейфа (1 байт)

						// When re-sending is unticked, 0 is written in place of the delay, which
						// is how Get later tells it is off.
						if (sh.ReGet) Conf.Fire.FireTimeReSetting = (byte)sh.ReGetDelay; else Conf.Fire.FireTimeReSetting = 0; // время повторной выдачи тревог (1 байт)

						Conf.Fire.FireTimeBranchFire = (byte)sh.WarningDelay;

						Conf.LoopUnion[no] = Serializer.ToRaw(Conf.Fire); // копия структуры в сырые данные
						break;

					case LoopType.LoopTechno: // техно
						if (sh.ShPreTypeInd == 0)
						{
							ushort.TryParse(sh.BotThrSingle, out Conf.Tech.GSinglLoopThrLo); // нижн порог ШС (2 байта)
							ushort.TryParse(sh.TopThrSingle, out Conf.Tech.GSinglLoopThrHi); // верхн порог ШС (2 байта)

							ushort.TryParse(sh.ResSingle, out Conf.Tech.GSingLoopResist); // событ сопр (2 байта)
							if (double.TryParse(sh.TimeASingle, out var dtSinglA)) Conf.Tech.GuardLoopWork = (byte)(dtSinglA * 10); // время устан в тревогу (1 байт)
							if (double.TryParse(sh.TimeRSingle, out var dtSinglR)) Conf.Tech.GuardLoopRestore = (byte)(dtSinglR * 10); // время перех в норму (1 байт)

							// норм уров сработ ДРУГОГО ШС (1 байт)
							Conf.Tech.GSinglLoopThrNom = (byte)sh.DeviationSingle;

							Conf.Tech.packGSC &= 0b1111_1000;
							Conf.Tech.packGSC |= Convert.ToByte(sh.ShSingleTamper); // [0] вкл/выкл тампер
							Conf.Tech.packGSC |= (byte)(Convert.ToByte(sh.ShSingleOpenClose) << 1); // [1:1] нагр.резис/бесконт
							Conf.Tech.packGSC |= (byte)(Convert.ToByte(!sh.ShSingleSimple) << 2); // [2] шунтир рез

							Conf.LoopUnion[no] = Serializer.ToRaw(Conf.Tech); // копия структуры в сырые данные
						} else
						{
							// A techno loop with a non-zero subtype is saved in the double-sensor
							// layout, and Get reads it back the same way.
							CalcDouble(sh);
							Conf.LoopUnion[no] = Serializer.ToRaw(Conf.GuardDoubl); // копия структуры в сырые данные
						}
						break;
				}
			} else // если НЕ задействован
			{
				// стереть все параметры вручную
				new ResetConfRaw().InitLoop(no);
			}
		}


		/// <summary>
		/// Builds five resistance thresholds, one midway between each pair of neighbouring loop
		/// states. Example, parallel with R0: r0=r1=r2=4000 gives res=add=2000, parall≈1333,
		/// Thr5=11000, Thr4=3000, Thr3=2000, Thr2≈1667, Thr1≈767.
		/// </summary>
		private void CalcDouble(ShItem sh)
		{
			double res, add, parall; // переменные для вычислений

			double r0 = sh.R0Hand; // load from interface
			double r1 = sh.R1Hand; // load from interface
			double r2 = sh.R2Hand; // load from interface

			// tac_work_loop
			if (double.TryParse(sh.TimeAlarm, out var tac_work_loop)) Conf.GuardDoubl.GDoublLoopWork = (byte)(tac_work_loop * 10);
			// Bits 0-5 of pack are cleared before the normal-state index is OR-ed into them; bits
			// 6-7 are kept.
			Conf.GuardDoubl.pack  &= unchecked((byte)(~0b0011_1111));
			Conf.GuardDoubl.pack  |= (byte)sh.LoopNormal1Ind;
			Conf.GuardDoubl.IsSeriesSchem = sh.IsSeriesSchem;
			Conf.GuardDoubl.LoopNormal2Ind = sh.LoopNormal2Ind;

			Conf.GuardDoubl.R1Tamper = sh.R1Tamper;
			Conf.GuardDoubl.R2Tamper = sh.R2Tamper;

			// save to mem
			Conf.GuardDoubl.terminalRes = (byte)(r0 / 100);
			Conf.GuardDoubl.addResA = (byte)(r1 / 100);
			Conf.GuardDoubl.addResB = (byte)(r2 / 100);

			if (sh.IsSeriesSchem == false)
			{
				#region схема включения ДУ параллельно

				if (Conf.GuardDoubl.HasR0)
				{
					// res, add and parall are the loop resistance when R0 is in parallel with R1,
					// with R2, and with both.
					res = r0 * r1 / (r0 + r1);
					add = r0 * r2 / (r0 + r2);
					parall = (r0 * r1 * r2) / (r0 * r1 + r2 * r1 + r0 * r2);

					// 18000 and 200 act as the outer bounds: Thr5 lies midway between r0 and
					// 18000, and Thr1 midway between 200 and parall.
					Conf.GuardDoubl.GDoublLoopThr5 = (ushort)Math.Round((18000 - r0) / 2 + r0);

					Conf.GuardDoubl.GDoublLoopThr4 = (ushort)Math.Round((r0 - res) / 2 + res);

					Conf.GuardDoubl.GDoublLoopThr3 = (ushort)Math.Round((res - add) / 2 + add);

					Conf.GuardDoubl.GDoublLoopThr2 = (ushort)Math.Round((add - parall) / 2 + parall);

					Conf.GuardDoubl.GDoublLoopThr1 = (ushort)Math.Round((parall - 200) / 2 + 200);
				} else
				{
					res = r1 * r2 / (r1 + r2);

					Conf.GuardDoubl.GDoublLoopThr1 = (ushort)Math.Round(res * 0.35);

					Conf.GuardDoubl.GDoublLoopThr2 = (ushort)Math.Round((r2 - ((r2 - res) / 2)));

					Conf.GuardDoubl.GDoublLoopThr3 = (ushort)Math.Round(r2 + (r1 - r2) / 2);

					Conf.GuardDoubl.GDoublLoopThr4 = (ushort)Math.Round(r1 + r1 * 0.25);

					// Without R0 the upper threshold is a fixed 23000 instead of being derived
					// from the resistors.
					Conf.GuardDoubl.GDoublLoopThr5 = 23000;
				}

				if (sh.LoopNormal1Ind == 0)
				{
					// pack2 takes one of four fixed values chosen by the two normal-state
					// settings; Get never reads it back.
					if (sh.LoopNormal2Ind == false) Conf.GuardDoubl.pack2 = 228; else Conf.GuardDoubl.pack2 = 78;
				} else
				{
					if (sh.LoopNormal2Ind == false) Conf.GuardDoubl.pack2 = 177; else Conf.GuardDoubl.pack2 = 27;
				}
				#endregion
			} else
			{
				#region схема включения ДУ последовательно

				// In the series scheme the states add resistances, so res, add and parall are sums
				// here instead of parallel combinations.
				res = r0 + r1;
				add = r0 + r2;
				parall = r0 + r1 + r2;

				if (Conf.GuardDoubl.HasR0)
				{
					Conf.GuardDoubl.GDoublLoopThr5 = (ushort)Math.Round((18000 - parall) / 2 + parall);
					Conf.GuardDoubl.GDoublLoopThr4 = (ushort)Math.Round((parall - res) / 2 + res);
					Conf.GuardDoubl.GDoublLoopThr3 = (ushort)Math.Round((res - add) / 2 + add);
					Conf.GuardDoubl.GDoublLoopThr2 = (ushort)Math.Round((add - r0) / 2 + r0);
					Conf.GuardDoubl.GDoublLoopThr1 = (ushort)Math.Round((r0 - 200) / 2 + 200);
				} else
				{
					res = r1 + r2;

					Conf.GuardDoubl.GDoublLoopThr1 = 0;
					Conf.GuardDoubl.GDoublLoopThr2 = (ushort)Math.Round(r2 + (r1 - r2) / 2);
					Conf.GuardDoubl.GDoublLoopThr3 = (ushort)Math.Round(r1 + r2 / 2);
					Conf.GuardDoubl.GDoublLoopThr4 = (ushort)Math.Round(res * 1.25);
					Conf.GuardDoubl.GDoublLoopThr5 = (ushort)Math.Round(res * 1.6);
				}

				if (sh.LoopNormal1Ind == 0)
				{
					if (sh.LoopNormal2Ind == false) Conf.GuardDoubl.pack2 = 216; else Conf.GuardDoubl.pack2 = 114;
				} else
				{
					if (sh.LoopNormal2Ind == false) Conf.GuardDoubl.pack2 = 141; else Conf.GuardDoubl.pack2 = 39;
				}
				#endregion
			}
		}


		private void RetreiveDouble(ShItem sh)
		{
			sh.TimeAlarm = (Conf.GuardDoubl.GDoublLoopWork / 10D).ToString();
			// Only bit 0 of pack is read back, although Put ORs the whole index into bits 0-5.
			sh.LoopNormal1Ind = Convert.ToInt16(Conf.GuardDoubl.pack & 1);
			sh.LoopNormal2Ind = Conf.GuardDoubl.LoopNormal2Ind;
			sh.IsSeriesSchem = Conf.GuardDoubl.IsSeriesSchem;

			sh.R1Tamper = Conf.GuardDoubl.R1Tamper;
			sh.R2Tamper = Conf.GuardDoubl.R2Tamper;

			// Stored bytes are in units of 100 ohms, so 47 comes back as 4700.
			sh.R0Hand = Conf.GuardDoubl.terminalRes * 100;
			sh.R1Hand = Conf.GuardDoubl.addResA * 100;
			sh.R2Hand = Conf.GuardDoubl.addResB * 100;
		}
	}
}
