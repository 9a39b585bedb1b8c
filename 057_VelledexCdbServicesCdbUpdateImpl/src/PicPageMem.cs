using System;
using Velledex.CdbServices.CdbUpdateInterfaces;
using EStatus = Velledex.CdbServices.CdbUpdateInterfaces.EStatus;

namespace Velledex.CdbServices.CdbUpdateImplementation
{
	public enum PageMemoryType : byte
	{
		PROGRAM,		//Program Memory
		CONFIGURATION	//Configuration Memory
	}

	/// <summary>
	/// Defines the page memory organization
	/// </summary>
	internal class PicPageMem
	{
		private readonly uint m_StartAddress;
		private bool m_bIsEmpty;
		private readonly PageMemoryType m_MemType;
		private readonly byte[] m_Data;

		/// <summary>
		/// New buffers are filled with the erased flash value, so gaps the image leaves are written
		/// as erased.
		/// </summary>
		const byte FLASH_VALUE_WHEN_ERASED = 0xFF;

		public PicPageMem(uint startAddress, PageMemoryType memType, uint dataLength) 
		{
			m_StartAddress = startAddress;
			m_bIsEmpty = true;
			m_MemType = memType;
			m_Data = new byte[dataLength];
			for (uint i = 0; i < m_Data.Length; i++) m_Data[i] = FLASH_VALUE_WHEN_ERASED;
		}

		/// <summary>
		/// Inserts PIC configuration/program memory data.
		/// </summary>
		/// <param name="devInfo">PIC specification data; refer <seealso cref="PicDeviceInfo"/> for more details</param>
		/// <param name="address">PIC instruction address</param>
		/// <param name="data">instruction data to be inserted</param>
		/// <returns>Returns EStatus.SUCCESS if the instruction data is inserted successfully else returns appropriate error code</returns>
		public EStatus InsertData(PicDeviceInfo devInfo, uint address, byte[] data)
		{
			if (address < m_StartAddress)
			{
				return EStatus.ERR_PM_PAGE_ADDRESS_NOT_IN_RANGE;
			}

			// A program page covers instructions-per-page times words-per-instruction address
			// units from its start.
			if (m_MemType == PageMemoryType.PROGRAM && (address >= (m_StartAddress + (devInfo.NumInstProgramMemPage * devInfo.PicInstSizeWords))))
			{
				return EStatus.ERR_PAGE_ADDRESS_EXCEEDS_PAGE_SIZE;
			}

			// A configuration page holds a single instruction.
			if (m_MemType == PageMemoryType.CONFIGURATION && (address >= (m_StartAddress + (devInfo.PicInstSizeWords))))
			{
				return EStatus.ERR_PAGE_ADDRESS_EXCEEDS_PAGE_SIZE;
			}

			m_bIsEmpty = false;

			if (m_MemType == PageMemoryType.PROGRAM) 
			{
				// Converts an address offset into a byte offset; for example with 2 units and 3
				// bytes per instruction, offset 6 becomes byte 9.
				data.CopyTo(m_Data, ((address - m_StartAddress) / devInfo.PicInstSizeWords) * devInfo.PicInstSizeByte);
			}
			else
			{
				// Configuration data is placed at the raw address offset with no unit conversion.
				data.CopyTo(m_Data, address - m_StartAddress);
			}

			return EStatus.SUCCESS;
		}

		public bool IsEmpty 
		{
			get { return m_bIsEmpty; }
		}

		public uint StartAddress 
		{
			get { return m_StartAddress; }
		}

		public byte[] PageData 
		{
			get { return m_Data; }
		}
	}

}
