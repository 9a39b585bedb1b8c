using System;
using System.Collections.Generic;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class HrdwCfg
        {
            public HrdwCfg()
            {
            }
            public sealed partial class HardwareCfg : IHrdwCfg.IHardwareCfg, ICdbHardwareConfigurationApi
            {
                public IHrdwCfg.ETermPairIdentifier m_TermPairSelected { get; set; }
                public IHrdwCfg.EHrdwSel m_HrdwSel { get; set; }
                public IHrdwCfg.EMode m_Mode { get; set; }
                public IHrdwCfg.EExpectedTopology m_ExpectedTopology { get; set; }
                /// <summary>
                ///     Work field of Low Voltage Lo threshold
                /// </summary>
                public float m_VoltRChkLo { get; set; }

                /// <summary>
                ///     Work field of Low Voltage Hi threshold
                /// </summary>
                public float m_VoltRChkHi { get; set; }

                /// <summary>
                ///     Work field of Low Current Lo threshold
                /// </summary>
                public float m_CurrRChkLo { get; set; }

                /// <summary>
                ///     Work field of Low Current Hi threshold
                /// </summary>
                public float m_CurrRChkHi { get; set; }

                /// <summary>
                /// When this is true, configuration is propogated to CDB2 card.
                /// </summary>
                public bool m_ForceConfig { get; set; }
                /// <summary>
                /// DAC current used for ForceSend only
                /// </summary>
                public float m_DacCurrent { get; set; }
                
                /// <summary>
                /// The status of the persistent terminal configuration
                /// </summary>
                public List<IHrdwCfg.TermStatus> m_listTerminalStatus { get; set; }

                private const uint MinBatteryLifeToTurnOnPowerSupply = 10;
                private const float DefaultDacCurrent = 4;
                private const float MaximumCurrentForInternalLoopResistor = 50;
                private const float LowVoltageCriteriaMax = 8;
                private const float MinTransmitterCurrent = 3;
                private const float MaxTransmitterCurrent = 23;
                private const float MaxTransmitterCurrentForInternalAmmeter = 23.5f;
                /// <summary>
                /// Internal resistor limit is 24 mA, above the 23 mA general transmitter maximum
                /// and the 23.5 mA internal ammeter maximum.
                /// </summary>
                private const float MaxTransmitterCurrentForInternalResistor = 24;  // DECM requirement per SRS

                /// <summary>
                /// Timeouts are in milliseconds; an external supply gets 7000 ms, compared with
                /// 5000 ms for the internal one.
                /// </summary>
                private const int MaxTimeoutTransmiterForValidAnalogOutputForInternalPowerSupply = 5000;
                private const int MaxTimeoutTransmiterForValidAnalogOutputForExternalPowerSupply = 7000;

                // HART POWER SUPPLY CURRENT LIMITING VALUES for Rev 2
                private const float HartPowerSupplyCurrentLimited = 22.75F; // Fixed 177 register value
                /// <summary>
                /// Terminal voltage window in volts that is checked when the HART supply is current
                /// limited; a reading below the exceed bound is treated separately.
                /// </summary>
                private const float HartPowerSupplyTerminalVoltageMaxForCurrentLimited = 13.0F; // DECM requirement per SRS
                private const float HartPowerSupplyTerminalVoltageMinForCurrentLimited = 6.0F; // DECM requirement per SRS
                private const float HartPowerSupplyTerminalVoltageMaxForCurrentExceed = 6.0F; // DECM requirement per SRS

                // HART POWER SUPPLY CURRENT LIMITING VALUES for Rev 3
                private const byte HartHardwareMajorRevision3 = 3;
                private const float HartPowerSupplyTerminalVoltageMaxForCurrentLimitedRev3 = 24.0F; // DECM requirement per SRS
                private const float HartPowerSupplyTerminalVoltageMinForCurrentLimitedRev3 = 7.0F; // DECM requirement per SRS
                private const float HartPowerSupplyTerminalVoltageMaxForCurrentExceedRev3 = 7.0F; // DECM requirement per SRS

                // FF POWER SUPPLY CURRENT LIMITING VALUES for Rev 2
                private const float FfPowerSupplyCurrentLimited = 25.0F;
                private const float FfTerminalVoltageMaxForCurrentLimited = 12.0F; // DECM requirement per SRS
                private const float FfTerminalVoltageMinForCurrentLimited = 8.0F;
                private const float FfTerminalVoltageMaxForCurrentExceed = 8.0F;
                // FF POWER SUPPLY CURRENT LIMITING VALUES for Rev 3
                private const byte FfHardwareMajorRevision3 = 3;
                private const float FfTerminalVoltageMaxForCurrentLimitedRev3 = 11.0F; // DECM requirement per SRS
                private const float FfTerminalVoltageMinForCurrentLimitedRev3 = 8.0F; // DECM requirement per SRS
                private const float FfTerminalVoltageMaxForCurrentExceedRev3 = 8.0F; // DECM requirement per SRS

                private const float VfPosCurrentMaxForOpenCircuit = 14F;
                private const float MaxAllowedExternalAmmeterCurrent = 23.0F;

                private const float HighVoltageRangeCheckForBleedingOffVoltage = 15f;
                /// <summary>
                /// Milliseconds allowed for the voltage to bleed off when it is above the 15 V
                /// check.
                /// </summary>
                private const Int32 WaitForBleedingOffVoltage = 100;

                private const float MinVoltageRequiredAtHartTerrminalForFfNetwork = 8.0F; // DECM requirement per SRS

                /// <summary>
                /// These are bit masks; each combines the flags of EHrdwSel with OR.
                /// </summary>
                private const IHrdwCfg.EHrdwSel FfDiagsApplicableHrdwSel =
                    IHrdwCfg.EHrdwSel.HRDW_SEL_VF_TERM_PAIR |   // Vf mA Term Pair
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_12_28_V |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_INT |         // Internal FF Power Supply
                    IHrdwCfg.EHrdwSel.HRDW_SEL_LOOP_RESISTOR;

                private const IHrdwCfg.EHrdwSel AmmeterApplicableHrdwSel =
                    IHrdwCfg.EHrdwSel.HRDW_SEL_DAC_VF_LOOP_SENSE |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_dVFILE_LOOP_SENSE |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_12_28_V |     // DECM also needs this to be set when specifying Internal PS Topology
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_EXT;          // Specifies External Power Supply Topology
                
                private const IHrdwCfg.EHrdwSel HartDiagsApplicableHrdwSel =
                    IHrdwCfg.EHrdwSel.HRDW_SEL_DAC_VMA_TERM_PAIR |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_DAC_VF_LOOP |    // DECM needs this in the HrdwSel to perform Ammeter or Ext2w
                    IHrdwCfg.EHrdwSel.HRDW_SEL_dVFILE_LOOP_SENSE |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_12_28_V |     // DECM also needs this to be set when specifying Internal PS Topology
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_12_28_V_NOM_RES |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_VMA_TO_VF |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_INT;

                private const IHrdwCfg.EHrdwSel HartDiagsPowerApplicableHrdwSel =
                    IHrdwCfg.EHrdwSel.HRDW_SEL_DAC_VF_LOOP_SENSE |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_dVFILE_LOOP_SENSE |
                    IHrdwCfg.EHrdwSel.HRDW_SEL_VMA_TO_VF |       // DECM also needs this to be set when specifying Int PS Tpy
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_12_28_V |      // DECM also needs this to be set when specifying EXT PS Topology
                    IHrdwCfg.EHrdwSel.HRDW_SEL_PS_EXT;           // Specifies External Power Supply Topology

                private const IHrdwCfg.EHrdwSel Cdb2HrdwSel = IHrdwCfg.EHrdwSel.HRDW_SEL_CDB2_MASK;
                
                #region vars

                private IHrdwCfg.EHrdwSel _HrdwSelFor167Ohms;
                private IHrdwCfg.EConfigSubStatus _HrdwConfigSubStatusFor167Ohms;
                private static bool _mConfigurationIsInProgress;
                private IHrdwCfg.ETermPairIdentifier _mTermPairSelected;
                private IHrdwCfg.EHrdwSel _mHrdwSel;
                private IHrdwCfg.EMode _mMode;
                private IHrdwCfg.EExpectedTopology _mExpectedTopology;
                private float _mVoltRChkLo;
                private float _mVoltRChkHi;
                private float _mCurrRChkLo;
                private float _mCurrRChkHi;
                private bool _mForceConfig;
                private float _mDacCurrent;
                
                #endregion


                #region consts

                /// <summary>
                /// Tolerances for comparing floating point readings; the high-accuracy one is
                /// tighter when no charger is connected.
                /// </summary>
                private const float LowAccuracyFloatingPointComparisionTolerance = 5f;
                private const float HighAccuracyComparisionToleranceChargerConnected = 0.78F;
                private const float HighAccuracyComparisionToleranceChargerNotConnected = 0.58F;
                

                #endregion
            }
        }
    }
}
