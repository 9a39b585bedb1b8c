/* Part of the libSerialComm stand-in: a simulated CDB measurement/communication board.
 *
 * Message layout (as Velledex.CdbServices.CdbHrdwInterfaces.EvCdbTrans writes and reads it):
 *   byte 0 signal, byte 1 channel, byte 2 unique id, bytes 3-6 PCR id, then the payload;
 *   a confirmation (signal + 1) carries a status byte (EStatus) before its payload.
 *   Multi-byte values are big-endian.
 * The board keeps its mode, hardware selection, pots, DAC, captures and a characterization flash of
 * up to five data sets (newest first, each behind an 8-byte header: checksum, signature 0xDEAF,
 * length). Measurements are computed from the mode and hardware selection the host has set, for a
 * fixed plant: a FF segment on the FF terminals (powered by the board in the FF modes with a FF supply
 * selected), an externally powered 4-20 mA HART loop on the HART terminals, the board's own supply on
 * the HART+power terminals (HART modes with a HART supply selected) and fixed analog inputs. */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "cdbboard.h"

/* Signals (EvCdbTrans.EDiagsSignals) */
enum {
    SET_MODE_REQ = 0x10, DC_VOLTAGE_REQ = 0x12, VOLTAGE_HIGH_ACC_REQ = 0x14, CURRENT_REQ = 0x16,
    CURRENT_HIGH_ACC_REQ = 0x18, NOISE_REQ = 0x1A, SIGNAL_REQ = 0x1C, TEMP_REQ = 0x1E,
    TEMP_WITH_MEAS_PT_REQ = 0x20, DETECT_NETWORK_REQ = 0x22, DETECT_FF_REQ = 0x24,
    ENABLE_HART_SHOUT_DEAF_REQ = 0x26, SET_ICR_REG_REQ = 0x28, SET_POT_REQ = 0x2A,
    SOFTWARE_REVISION_REQ = 0x2C, FF_LOOPBACK_TEST_REQ = 0x2E, START_ADC_CAPTURE_REQ = 0x30,
    STOP_ADC_CAPTURE_REQ = 0x32, START_DAC_OUTPUT_REQ = 0x34, STOP_DAC_OUTPUT_REQ = 0x36,
    START_FB_ANALYZER_REQ = 0x38, STOP_FB_ANALYZER_REQ = 0x3A, CDB_STATUS_IND = 0x3F,
    CAL_CFG_INIT_DWNLD_REQ = 0x40, CAL_CFG_DWNLD_SEG_REQ = 0x42, CAL_CFG_TERM_DWNLD_REQ = 0x44,
    CAL_CFG_INIT_UPLD_REQ = 0x46, CAL_CFG_UPLD_SEG_REQ = 0x48, CAL_CFG_TERM_UPLD_REQ = 0x4A,
    CAL_CFG_REVERT_REQ = 0x4C, CAL_RESTART_REQ = 0x4E
};

/* EStatus */
#define ST_OK 0x00
#define ST_FAILURE 0x01
#define ST_VOLT_READBACK 0x25
#define ST_CURR_READBACK 0x26

/* IHrdwCfg.EMode */
enum { M_NONE = 0, M_NOCOMM = 1, M_FF = 2, M_FF_CONTROL = 3, M_FF_SIM = 4, M_HART_4_20 = 5, M_HART_1_5 = 6,
       M_LOOP_452 = 7, M_ONLINE_TX = 11, M_ONLINE_VALVE = 12 };
/* IHrdwStatus.ECdbStatus */
#define CDB_STATE_IDLE 2
#define CDB_STATE_OPERATIONAL 5

#define HDR 7
#define SEG_MAX 128
#define FLASH_SETS 5
#define SET_MAX 65536

typedef struct {
    uint8_t mode;
    uint64_t hrdwSel;
    int16_t voltLo, voltHi, currLo, currHi;
    uint8_t pot[2];
    uint16_t icr;
    int shoutDeaf;
    int adcCapture, fbAnalyzer, dacOn;
    float dacStart, dacEnd;
    /* characterization flash: sets[0] is the newest */
    uint8_t *sets[FLASH_SETS];
    uint32_t setLen[FLASH_SETS];
    /* download / upload in progress */
    uint8_t *dl;
    uint32_t dlExpected, dlReceived;
    int dlActive;
    uint8_t *ul;
    uint32_t ulLen, ulPos;
    int ulActive;
} board_t;

static board_t board = { .mode = M_NOCOMM, .pot = { 0, 128 } };
static pthread_mutex_t board_lock = PTHREAD_MUTEX_INITIALIZER;

static void put16(uint8_t *p, uint16_t v) { p[0] = (uint8_t)(v >> 8); p[1] = (uint8_t)v; }
static void put32(uint8_t *p, uint32_t v) { p[0] = (uint8_t)(v >> 24); p[1] = (uint8_t)(v >> 16); p[2] = (uint8_t)(v >> 8); p[3] = (uint8_t)v; }
static uint16_t get16(const uint8_t *p) { return (uint16_t)(p[0] << 8 | p[1]); }
static uint32_t get32(const uint8_t *p) { return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3]; }
static uint64_t get64(const uint8_t *p) { return (uint64_t)get32(p) << 32 | get32(p + 4); }
static void putf(uint8_t *p, float f) { uint32_t v; memcpy(&v, &f, 4); put32(p, v); }

/* IHrdwCfg.EHrdwSel supply bits */
#define SEL_FF_SUPPLY ((1ULL << 1) | (1ULL << 2))
#define SEL_HART_SUPPLY ((1ULL << 10) | (1ULL << 17))

/* The board powers the FF segment in the FF modes when a FF supply is selected. */
static int ff_powered(void)
{
    return (board.mode == M_FF || board.mode == M_FF_CONTROL || board.mode == M_FF_SIM) && (board.hrdwSel & SEL_FF_SUPPLY);
}

/* The board powers the HART+power terminals in the HART/online modes when a HART supply is selected. */
static int hart_powered(void)
{
    return (board.mode == M_HART_4_20 || board.mode == M_HART_1_5 || board.mode == M_LOOP_452 ||
            board.mode == M_ONLINE_TX || board.mode == M_ONLINE_VALVE) && (board.hrdwSel & SEL_HART_SUPPLY);
}

/* The HART transmitter on the external loop draws 12 mA, or its fixed 4 mA when the board puts it
 * in multidrop. */
static float hart_loop_ma(void)
{
    return board.mode == M_HART_1_5 ? 4.0f : 12.0f;
}

/* IDiagnostics.EVoltMeasPt -> volts */
static float voltage(uint8_t pt)
{
    switch (pt) {
    case 1: return 5.0f;                               /* AnalogPos */
    case 2: return -5.0f;                              /* AnalogNeg */
    case 3: return 24.0f;                              /* AnalogPosHighCommonMode */
    case 4: return 0.1f;                               /* Pt100 */
    case 5: case 6: return 3.3f;                       /* IDdMeasure, VddMeasure */
    case 7: return hart_powered() ? hart_loop_ma() * 0.05f : 0.0f; /* IDdHart: 50 ohm sense */
    case 8: case 10: case 15: case 16:                 /* Ff, FfPwrSupplyInput, FF_SEGF, FF_SEGT */
        return ff_powered() ? 18.6f : 0.0f;
    case 9: return ff_powered() ? 18.9f : 0.0f;        /* FfInternalResistor */
    case 11: case 12: case 14: case 17: case 19:       /* HartInternalResistor, HartPwrSupplyInput, PwrSupplyOutput, SEG_A, SEG_T */
        return hart_powered() ? 24.0f : 0.0f;
    case 13: case 18:                                  /* Hartgw, SEG_B: the externally powered loop on the HART terminals */
        return 24.0f - hart_loop_ma() * 0.25f;
    default: return 0.0f;
    }
}

/* IDiagnostics.ECurrentMeasPt -> milliamps */
static float current(uint8_t pt)
{
    switch (pt) {
    case 1: case 12: case 13: case 14:                 /* Power, From4to20MaPwrSource, No168OhmLoop, No4UstLoop */
        return hart_powered() ? hart_loop_ma() : 0.0f;
    case 2: return hart_loop_ma();                     /* Hi */
    case 3: return hart_loop_ma() + (board.pot[1] - 128) * 0.001f; /* Lo: ammeter offset follows the pot */
    case 4: return 350.0f;                             /* Batt */
    case 5: return 1.5f;                               /* FiveVFixedSrc */
    case 6: return 20.0f;                              /* HighReference */
    case 10: case 11: return ff_powered() ? 12.5f : 0.0f; /* FF, FfPwrSource */
    case 15: return board.dacOn ? board.dacStart : 0.0f; /* HART_TERM_CURRENT_SENSE */
    default: return 0.0f;
    }
}

/* IDiagnostics.EAdcId -> degrees Celsius */
static float temperature(uint8_t adc)
{
    switch (adc) {
    case 0: return 25.0f;
    case 1: return 26.5f;
    case 2: return 25.5f;
    default: return 27.0f;
    }
}

static void ind_status(uint8_t client, uint8_t state)
{
    uint8_t msg[HDR + 1];
    memset(msg, 0, sizeof msg);
    msg[0] = CDB_STATUS_IND;
    msg[HDR] = state;
    sc_push_indication(client, msg, sizeof msg);
}

static void flash_commit(void)
{
    int i;
    uint16_t sum = 0;
    uint8_t *set = malloc(board.dlReceived + 8);
    for (i = 0; i < (int)board.dlReceived; i++) sum = (uint16_t)(sum + board.dl[i]);
    put16(set, sum);
    put16(set + 2, 0xDEAF);
    put32(set + 4, board.dlReceived);
    memcpy(set + 8, board.dl, board.dlReceived);
    free(board.sets[FLASH_SETS - 1]);
    memmove(&board.sets[1], &board.sets[0], (FLASH_SETS - 1) * sizeof board.sets[0]);
    memmove(&board.setLen[1], &board.setLen[0], (FLASH_SETS - 1) * sizeof board.setLen[0]);
    board.sets[0] = set;
    board.setLen[0] = board.dlReceived + 8;
}

static void transfer_reset(void)
{
    free(board.dl);
    board.dl = NULL;
    board.dlActive = 0;
    board.dlExpected = board.dlReceived = 0;
    free(board.ul);
    board.ul = NULL;
    board.ulActive = 0;
    board.ulLen = board.ulPos = 0;
}

void cdb_board_link_up(uint8_t client)
{
    (void)client;
    pthread_mutex_lock(&board_lock);
    transfer_reset();
    pthread_mutex_unlock(&board_lock);
}

void cdb_board_announce(uint8_t client)
{
    uint8_t state;
    pthread_mutex_lock(&board_lock);
    state = board.mode == M_NOCOMM || board.mode == M_NONE ? CDB_STATE_IDLE : CDB_STATE_OPERATIONAL;
    pthread_mutex_unlock(&board_lock);
    ind_status(client, state);
}

int cdb_board_request(uint8_t client, const uint8_t *req, uint16_t len, uint8_t typePos, uint8_t *rsp, int rspMax, int *stateChanged)
{
    const uint8_t *p = req + HDR;
    int plen = (int)len - HDR;
    int n = HDR + 1, i, announce = 0;
    (void)client;
    uint8_t sig = req[typePos];
    uint8_t status = ST_OK;

    if (len < HDR || rspMax < HDR + 1 + 2 * 120 + 8) return 0;
    memcpy(rsp, req, HDR);
    rsp[typePos] = (uint8_t)(sig + 1);

    pthread_mutex_lock(&board_lock);
    switch (sig) {
    case SET_MODE_REQ: {
        float v, ma;
        if (plen < 17) { status = ST_FAILURE; break; }
        board.hrdwSel = get64(p);
        board.mode = p[8];
        board.voltLo = (int16_t)get16(p + 9);
        board.voltHi = (int16_t)get16(p + 11);
        board.currLo = (int16_t)get16(p + 13);
        board.currHi = (int16_t)get16(p + 15);
        /* Range checks on read-back, in mV and uA of the terminal the mode drives; a check with
         * low > high is switched off. */
        v = ff_powered() ? voltage(8) : voltage(13);
        ma = ff_powered() ? current(10) : hart_loop_ma();
        if (board.voltLo <= board.voltHi && (v * 1000.0f < board.voltLo || v * 1000.0f > board.voltHi))
            status = ST_VOLT_READBACK;
        else if (board.currLo <= board.currHi && (ma * 1000.0f < board.currLo || ma * 1000.0f > board.currHi))
            status = ST_CURR_READBACK;
        if (status != ST_OK) board.mode = M_NOCOMM;
        announce = 1;
        break;
    }
    case DC_VOLTAGE_REQ: case VOLTAGE_HIGH_ACC_REQ:
        if (plen < 1) { status = ST_FAILURE; break; }
        putf(rsp + n, voltage(p[0])); n += 4;
        break;
    case CURRENT_REQ: case CURRENT_HIGH_ACC_REQ:
        if (plen < 1) { status = ST_FAILURE; break; }
        putf(rsp + n, current(p[0])); n += 4;
        break;
    case NOISE_REQ: {
        /* One sample per loop rate step (16): the bus noise in mV, larger on a powered segment. */
        float base = ff_powered() ? 0.040f : hart_powered() ? 0.025f : 0.005f;
        rsp[n++] = 16;
        for (i = 0; i < 16; i++) { putf(rsp + n, base + 0.001f * (float)i); n += 4; }
        break;
    }
    case SIGNAL_REQ: {
        /* One amplitude per live node (first node 0x10), up to the requested count (max 32). */
        int count = plen >= 2 ? (int16_t)get16(p) : 0;
        if (count < 0) count = 0;
        if (count > 32) count = 32;
        if (!ff_powered()) count = 0;
        rsp[n++] = (uint8_t)count;
        for (i = 0; i < count; i++) {
            rsp[n++] = (uint8_t)(0x10 + i);
            put16(rsp + n, (uint16_t)(800 - 10 * i)); n += 2;
        }
        break;
    }
    case TEMP_REQ:
        /* Raw = degrees * 128 (the host divides by 8, then scales by 1/16). */
        put16(rsp + n, (uint16_t)(int16_t)(temperature(0) * 128.0f)); n += 2;
        break;
    case TEMP_WITH_MEAS_PT_REQ:
        /* Raw = degrees * 32. */
        put32(rsp + n, (uint32_t)(int32_t)(temperature(plen > 0 ? p[0] : 0) * 32.0f)); n += 4;
        break;
    case DETECT_NETWORK_REQ:
        rsp[n++] = ff_powered() ? 2 : hart_powered() ? 1 : 0;
        break;
    case DETECT_FF_REQ:
        /* No FF signal is seen on the HART loop: flag 0 and 120 power amplitudes of the loop noise. */
        rsp[n++] = 0;
        for (i = 0; i < 120; i++) { put16(rsp + n, (uint16_t)(hart_powered() ? 40 + i % 7 : 0)); n += 2; }
        break;
    case ENABLE_HART_SHOUT_DEAF_REQ:
        board.shoutDeaf = plen > 0 && p[0] != 0;
        break;
    case SET_ICR_REG_REQ:
        if (plen < 2) { status = ST_FAILURE; break; }
        board.icr = get16(p);
        break;
    case SET_POT_REQ:
        if (plen < 2 || p[1] > 1) { status = ST_FAILURE; break; }
        board.pot[p[1]] = p[0];
        break;
    case SOFTWARE_REVISION_REQ: {
        static const char rev[] = "CDB-SIM 1.4.2";
        rsp[n++] = (uint8_t)(sizeof rev - 1);
        memcpy(rsp + n, rev, sizeof rev - 1); n += (int)(sizeof rev - 1);
        break;
    }
    case FF_LOOPBACK_TEST_REQ:
        status = ff_powered() ? ST_OK : ST_FAILURE;
        break;
    case START_ADC_CAPTURE_REQ: board.adcCapture = 1; break;
    case STOP_ADC_CAPTURE_REQ: board.adcCapture = 0; break;
    case START_DAC_OUTPUT_REQ: {
        /* Start/end as the host sends them (two's complement); the loop current follows the start value. */
        if (plen < 8) { status = ST_FAILURE; break; }
        board.dacStart = (float)(int16_t)get16(p);
        board.dacEnd = (float)(int16_t)get16(p + 2);
        board.dacOn = 1;
        break;
    }
    case STOP_DAC_OUTPUT_REQ: board.dacOn = 0; break;
    case START_FB_ANALYZER_REQ: board.fbAnalyzer = 1; break;
    case STOP_FB_ANALYZER_REQ: board.fbAnalyzer = 0; break;

    case CAL_RESTART_REQ:
        transfer_reset();
        break;
    case CAL_CFG_INIT_DWNLD_REQ:
        if (plen < 4 || board.dlActive || board.ulActive || get32(p) == 0 || get32(p) > SET_MAX) { status = ST_FAILURE; break; }
        board.dlExpected = get32(p);
        board.dlReceived = 0;
        board.dl = malloc(board.dlExpected);
        board.dlActive = 1;
        break;
    case CAL_CFG_DWNLD_SEG_REQ:
        if (!board.dlActive || plen < 2 || p[1] > SEG_MAX || plen < 2 + p[1] ||
            board.dlReceived + p[1] > board.dlExpected) { status = ST_FAILURE; break; }
        memcpy(board.dl + board.dlReceived, p + 2, p[1]);
        board.dlReceived += p[1];
        break;
    case CAL_CFG_TERM_DWNLD_REQ:
        if (!board.dlActive || board.dlReceived != board.dlExpected) status = ST_FAILURE;
        else flash_commit();
        free(board.dl);
        board.dl = NULL;
        board.dlActive = 0;
        break;
    case CAL_CFG_INIT_UPLD_REQ: {
        uint32_t total = 0, off = 0;
        if (board.dlActive || board.ulActive) { status = ST_FAILURE; break; }
        for (i = 0; i < FLASH_SETS; i++) total += board.setLen[i];
        board.ul = malloc(total ? total : 1);
        for (i = 0; i < FLASH_SETS; i++) {
            if (board.sets[i]) { memcpy(board.ul + off, board.sets[i], board.setLen[i]); off += board.setLen[i]; }
        }
        board.ulLen = total;
        board.ulPos = 0;
        board.ulActive = 1;
        break;
    }
    case CAL_CFG_UPLD_SEG_REQ: {
        uint32_t chunk;
        if (!board.ulActive) { status = ST_FAILURE; rsp[n++] = 0; rsp[n++] = 0; break; }
        chunk = board.ulLen - board.ulPos;
        if (chunk > SEG_MAX) chunk = SEG_MAX;
        rsp[n++] = (uint8_t)(board.ulPos + chunk < board.ulLen);
        rsp[n++] = (uint8_t)chunk;
        memcpy(rsp + n, board.ul + board.ulPos, chunk); n += (int)chunk;
        board.ulPos += chunk;
        break;
    }
    case CAL_CFG_TERM_UPLD_REQ:
        if (!board.ulActive) status = ST_FAILURE;
        free(board.ul);
        board.ul = NULL;
        board.ulActive = 0;
        break;
    case CAL_CFG_REVERT_REQ:
        /* Drops the newest data set, so the one before it is current again. */
        if (!board.sets[0]) { status = ST_FAILURE; break; }
        free(board.sets[0]);
        memmove(&board.sets[0], &board.sets[1], (FLASH_SETS - 1) * sizeof board.sets[0]);
        memmove(&board.setLen[0], &board.setLen[1], (FLASH_SETS - 1) * sizeof board.setLen[0]);
        board.sets[FLASH_SETS - 1] = NULL;
        board.setLen[FLASH_SETS - 1] = 0;
        break;
    default:
        pthread_mutex_unlock(&board_lock);
        return 0;
    }
    pthread_mutex_unlock(&board_lock);

    rsp[HDR] = status;
    if (status != ST_OK && sig != CAL_CFG_UPLD_SEG_REQ) n = HDR + 1;
    *stateChanged = announce;
    return n;
}
