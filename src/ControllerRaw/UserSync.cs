using System;
using Fiber.Model;
using Fiber.ModelRaw;
using Fiber.Service;

namespace Fiber.ControllerRaw
{
	/// <summary>
	/// Синхронизирует ПОЛЬЗОВАТЕЛЕЙ в сыром конфиге и объекте Пользователь из модели
	/// </summary>
	public class UserSync: ISync
	{
		private ItemObservableCollection<UserItem> userModel; // указатель на модель "Пользователи"
		private Configuration Conf = Configuration.Instance();


		/// <summary>
		/// Anything that is not an ItemObservableCollection&lt;UserItem&gt; leaves userModel null.
		/// </summary>
		public UserSync(object userModel)
		{
			this.userModel = userModel as ItemObservableCollection<UserItem>; // приведение к типу
		}


		public void GetBlock()
		{
			foreach (var u in userModel)
			{
				Get(u);
			}
		}


		public void PutBlock()
		{
			foreach (var vLoopItem in userModel)
			{
				Put(vLoopItem);
			}
		}


		private void Get(UserItem user)
		{
			int no = int.Parse(user.TitleInd) - 1; // номер пользователя


			// --- Доступ в разделы ---
			for (var i = 0; i < CurrentDevice.MaxPart; i++) // для каждого раздела
			{
				// Bit i of LoginAccessPartInt is access to partition i+1.
				user.PartTypeOnCollection[i].Active = Convert.ToBoolean((Conf.User[no].LoginAccessPartInt >> i) & 0b1); // чекбокс странички "Доступные разделы"
			}


			// --- Настройки ---
			user.Active = (Conf.User[no].UserId == Const.ID_USER); // загрузка состояния
			// The key is cloned and then reversed so the stored little-endian bytes show as
			// big-endian hex, without changing the raw array.
			var barr = (byte[])Conf.User[no].CodeAccessDallas.Clone();
			Array.Reverse(barr, 0, barr.Length);
			user.Key         = BitConverter.ToString(barr).Replace("-", "");
			// A zero keypad code means no password and is shown as an empty string.
			user.Password    = (Conf.User[no].CodeAccessKeyb != 0 ? Convert.ToString(Conf.User[no].CodeAccessKeyb) : string.Empty); // пароль
			user.Description = System.Text.Encoding.Default.GetString(Conf.User[no].UserDescript).Trim('\0'); ; // имя пользователя
			
			user.LevelTMInd = Convert.ToInt32(EnumHelper.LevelAccessToLevelAccessView(Conf.User[no].TypeCodeAccessDall)); // код доступа для ТМ
			user.LevelKBInd = Convert.ToInt32(EnumHelper.LevelAccessToLevelAccessView(Conf.User[no].TypeCodeAccessKey)); // код доступа для VK

			user.Phone = Aux.ByteToStrTel(Conf.User[no].PhoneNumber); // номер телефона в RU формате

			// Fields in pack1 are stored zero-based and shown one-based, so raw type 0 shows as 1
			// and raw partition 0 shows as partition 1.
			user.TypeON = (byte)((Conf.User[no].pack1 & 0b0000_0011) + 1); // [0:1] режим постановки / снятия
			user.Part = ((Conf.User[no].pack1 >> 2) & 0b0001_1111) + 1; // [2:6] раздел для управления 
			user.Group = (byte)(((Conf.User[no].pack1 >> 7) & 0b0000_0111) + 1); // [7:9] [group] группа постановки

			user.Speak = Convert.ToBoolean((Conf.User[no].pack1 >> 10) & 0b1); // [10] доступ в диалогах
			user.Sms   = Convert.ToBoolean((Conf.User[no].pack1 >> 11) & 0b1); // [11] доступ к смс-уведомлениям
			user.Except = Convert.ToBoolean((Conf.User[no].pack1 >> 12) & 0b1); // [12] исключение пользователя

			// The KTS id is shown only for active users; inactive ones show 0.
			if (user.Active)
			{
				user.KTSid = Conf.User[no].KTSid; // Id выбранного KTS
			} else
			{
				user.KTSid = 0; // Id выбранного KTS
			}


			// --- Доступ к типам постановок ---
			DeserializeTypeON(Conf.User[no].LoginTypeArmedPart);


			// --- Установить чекбоксы отображения описания типа постановки по номеру раздела ---
			foreach (var item in user.PartTypeOnCollection)
			{
				SubGet(item, no);
			}
		}

		/// <summary>
		/// Получение данных о доступе к типам постановки из структуры
		/// </summary>
		private byte[] SerializeTypeON()
		{
			// Each byte packs two partitions: bits 0-3 hold enable1 and bits 4-7 hold enable2.
			var data = new byte[16];

			for (int i = 0; i < 16; i++)
			{
				double val = 0;
				val = Math.Pow(2, 0) * Convert.ToInt16(Conf.TypeON[i].enable1_type_armed_1) +
				      Math.Pow(2, 1) * Convert.ToInt16(Conf.TypeON[i].enable1_type_armed_2) +
				      Math.Pow(2, 2) * Convert.ToInt16(Conf.TypeON[i].enable1_type_armed_3) +
				      Math.Pow(2, 3) * Convert.ToInt16(Conf.TypeON[i].enable1_type_armed_4) +
				      Math.Pow(2, 4) * Convert.ToInt16(Conf.TypeON[i].enable2_type_armed_1) +
				      Math.Pow(2, 5) * Convert.ToInt16(Conf.TypeON[i].enable2_type_armed_2) +
				      Math.Pow(2, 6) * Convert.ToInt16(Conf.TypeON[i].enable2_type_armed_3) +
				      Math.Pow(2, 7) * Convert.ToInt16(Conf.TypeON[i].enable2_type_armed_4);
				data[i] = (byte)val;
			}

			return data;
		}


		/// <summary>
		/// Помещение данных о доступе к типам постановки в структуру
		/// </summary>
		private void DeserializeTypeON(byte[] inData)
		{
			for (int i = 0; i < 16; i++)
			{
				Conf.TypeON[i].enable1_type_armed_1 = Convert.ToBoolean((inData[i] >> 0) & 1);
				Conf.TypeON[i].enable1_type_armed_2 = Convert.ToBoolean((inData[i] >> 1) & 1);
				Conf.TypeON[i].enable1_type_armed_3 = Convert.ToBoolean((inData[i] >> 2) & 1);
				Conf.TypeON[i].enable1_type_armed_4 = Convert.ToBoolean((inData[i] >> 3) & 1);
				Conf.TypeON[i].enable2_type_armed_1 = Convert.ToBoolean((inData[i] >> 4) & 1);
				Conf.TypeON[i].enable2_type_armed_2 = Convert.ToBoolean((inData[i] >> 5) & 1);
				Conf.TypeON[i].enable2_type_armed_3 = Convert.ToBoolean((inData[i] >> 6) & 1);
				Conf.TypeON[i].enable2_type_armed_4 = Convert.ToBoolean((inData[i] >> 7) & 1);
			}
		}


		private void Put(UserItem user)
		{
			int no = int.Parse(user.TitleInd) - 1; // номер пользователя

			if (user.Active) // если задействован
			{
				// --- Настройки ---
				Conf.User[no].UserId = Const.ID_USER; // загрузка состояния
				// The hex key is parsed as a 64-bit value and its low 6 bytes are copied
				// little-endian, which Get reverses back. Hex text longer than 16 digits throws.
				if (!string.IsNullOrEmpty(user.Key)) System.Array.Copy(BitConverter.GetBytes(ulong.Parse(user.Key, System.Globalization.NumberStyles.HexNumber)), Conf.User[no].CodeAccessDallas, 6);
				// An empty password is stored as 0, which Get shows as empty again.
				Conf.User[no].CodeAccessKeyb = (!string.IsNullOrEmpty(user.Password)) ? Convert.ToUInt32(user.Password) : 0;
				// The buffer is cleared first so a shorter name leaves no tail from the old one. A
				// name longer than the buffer throws in CopyTo.
				Array.Clear(Conf.User[no].UserDescript, 0, Conf.User[no].UserDescript.Length);
				System.Text.Encoding.Default.GetBytes(user.Description).CopyTo(Conf.User[no].UserDescript, 0); // ФИО в текст буфер
				Conf.User[no].TypeCodeAccessDall = EnumHelper.LevelAccessViewToLevelAccess((LevelAccessView)(byte)user.LevelTMInd); // код доступа для ТМ
				Conf.User[no].TypeCodeAccessKey = EnumHelper.LevelAccessViewToLevelAccess((LevelAccessView)(byte)user.LevelKBInd); // код доступа для VK


				// --- Доступ в разделы ---
				Conf.User[no].LoginAccessPartInt = 0;
				for (var i = 0; i < CurrentDevice.MaxPart; i++) // для каждого раздела
				{
					// This sets bit i for each ticked partition, the inverse of the read in Get.
					Conf.User[no].LoginAccessPartInt += (uint)(Math.Pow(2, i) * Convert.ToUInt32(user.PartTypeOnCollection[i].Active)); // заполнить неактивные разделы (включить пользователя в раздел)
				}

				// --- Телефон ---
				if (!string.IsNullOrEmpty(user.Phone))
				{
					Array.Clear(Conf.User[no].PhoneNumber, 0, Conf.User[no].PhoneNumber.Length);
					Array.Copy(Aux.StrToByteTel(user.Phone), Conf.User[no].PhoneNumber, 6);
				}

				// --- Наборное поле (чекбоксы) ---
				Conf.User[no].pack1 &= 0b1110_0000_0000_0000;
				Conf.User[no].pack1 |= (ushort)(user.TypeON - 1); // [0:1] режим постановки / снятия
				Conf.User[no].pack1 |= (ushort)((user.Part - 1) << 2); // [2:6] раздел для управления 
				Conf.User[no].pack1 |= (ushort)((user.Group - 1) << 7); // [7:9] код группы постановки
				Conf.User[no].pack1 |= (ushort)(Convert.ToInt16(user.Speak) << 10); // [10] доступ в диалогах
				Conf.User[no].pack1 |= (ushort)(Convert.ToInt16(user.Sms) << 11); // [11] доступ к смс-уведомлениям
				Conf.User[no].pack1 |= (ushort)(Convert.ToInt16(user.Except) << 12); // [12] исключение пользователя


				// --- Выбранный KTS --- 
				if (user.SensIndItem == null) Conf.User[no].KTSid = 0;
				else if (user.SensIndItem.TitleInd == "Нет") Conf.User[no].KTSid = 0; // не выбран
				else Conf.User[no].KTSid = Convert.ToByte(user.SensIndItem.ID);


				// --- Доступ к типам постановок ---
				foreach (var item in user.PartTypeOnCollection)
				{
					// получить активность чекбоксов вправо - внутрь структуры из модели
					SubPut(item, no);
				}

				// сформировать массив структур для дальнейшей записи в строку байт
				Conf.User[no].LoginTypeArmedPart = SerializeTypeON();
			} else // если НЕ задействован
			{
				// стереть все параметры вручную
				new ResetConfRaw().InitUser(no);
			}
		}

		/// <summary>
		/// Отображение чекбоксов доступа в типам постановки
		/// </summary>
		private void SubGet(object obj, int i)
		{
			var UPTypeOn = obj as UserPartTypeOnItem;
			// A zero-based odd number fills the enable1 half of entry (no-1)/2 and an even number
			// fills the enable2 half of entry no/2. Titles "1" and "2" both land in entry 0.
			int no = int.Parse(UPTypeOn.TitleInd) - 1; // module

			if (no % 2 != 0) // Цифра нечетная
			{
				UPTypeOn.TypeOnCollection[0].Active = Conf.TypeON[(no - 1) / 2].enable1_type_armed_1;
				UPTypeOn.TypeOnCollection[1].Active = Conf.TypeON[(no - 1) / 2].enable1_type_armed_2;
				UPTypeOn.TypeOnCollection[2].Active = Conf.TypeON[(no - 1) / 2].enable1_type_armed_3;
				UPTypeOn.TypeOnCollection[3].Active = Conf.TypeON[(no - 1) / 2].enable1_type_armed_4;
			} else
			{
				UPTypeOn.TypeOnCollection[0].Active = Conf.TypeON[no / 2].enable2_type_armed_1;
				UPTypeOn.TypeOnCollection[1].Active = Conf.TypeON[no / 2].enable2_type_armed_2;
				UPTypeOn.TypeOnCollection[2].Active = Conf.TypeON[no / 2].enable2_type_armed_3;
				UPTypeOn.TypeOnCollection[3].Active = Conf.TypeON[no / 2].enable2_type_armed_4;
			}
		}

		/// <summary>
		/// Получение данных чекбоксов доступа к типам постановки в структуру
		/// </summary>
		private void SubPut(object obj, int i)
		{
			var UPTypeOn = obj as UserPartTypeOnItem;
			int no = int.Parse(UPTypeOn.TitleInd) - 1; // module

			if (no % 2 != 0) // Цифра нечетная
			{
				Conf.TypeON[(no - 1) / 2].enable1_type_armed_1= UPTypeOn.TypeOnCollection[0].Active;
				Conf.TypeON[(no - 1) / 2].enable1_type_armed_2 = UPTypeOn.TypeOnCollection[1].Active;
				Conf.TypeON[(no - 1) / 2].enable1_type_armed_3 = UPTypeOn.TypeOnCollection[2].Active;
				Conf.TypeON[(no - 1) / 2].enable1_type_armed_4 = UPTypeOn.TypeOnCollection[3].Active;
			} else
			{
				Conf.TypeON[no / 2].enable2_type_armed_1 = UPTypeOn.TypeOnCollection[0].Active;
				Conf.TypeON[no / 2].enable2_type_armed_2 = UPTypeOn.TypeOnCollection[1].Active;
				Conf.TypeON[no / 2].enable2_type_armed_3 = UPTypeOn.TypeOnCollection[2].Active;
				Conf.TypeON[no / 2].enable2_type_armed_4 = UPTypeOn.TypeOnCollection[3].Active;
			}
		}


	}
}
