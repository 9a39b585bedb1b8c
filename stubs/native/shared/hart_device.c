/* The simulated HART field devices on one loop, stand-ins for the field devices that the HART masters (the
   handheld's HART stack, the HART modems) reach. Compiled into each HART stand-in library (see hart_device.h).
   Each device's identity matches its description in the EDD engine stand-in (stubs/native/EddWrapperXP).
   PT-301 (hart_device.desc), a pressure transmitter: polling address 0, manufacturer 0x1A, expanded device type
   0x1A5E, device id 0x123456, device revision 1, universal revision 7, PV in kPa (unit code 12) ranged 0.0 to 100.0.
   LT-2140 (level_detector.desc), a level detector: polling address 1, expanded device type 0x1A21, device id
   0x214001, universal revision 7; it holds what the level detector's proof-test UIP (083) reads.
   A device answers STX frames (delimiter 0x02 short / 0x82 long) addressed to its polling address, its unique
   address (expanded device type + device id, top two bits of the first byte ignored) or, for commands 11 and 21,
   the broadcast address (all zero) when the tag or long tag is its own. The reply is an ACK frame (0x06 / 0x86)
   echoing the request's address.
   Both devices: 0, 11, 12, 13, 20, 21, 38. PT-301: 1, 2, 3, 6, 15, 17, 18, 22, 35, 44, 48. Any other command gives
   response code 64 (command not implemented), too short request data gives 5 (too few data bytes received).
   PT-301's writes (6, 17, 18, 22, 35, 44) set the configuration-changed flag (device status bit 0x40) and count
   the configuration change counter up; command 38 clears the flag. Command 35 (write range values) takes the
   values in any pressure unit the description lists (psi, bar, mbar, Pa, kPa, MPa; command 44 takes these
   too), checks them against the sensor limits (-100 to 400 kPa) and stores them in the PV unit.
   LT-2140: 3 (loop current), 7, 16, 50 and its own 128 to 132 (read configuration, sensor, scaled variable, proof
   test duration; 132 writes the duration, 10 to 600 s), and the proof test: 204 reads its status (data byte 2:
   8 ready, 1..10 the state the running test drives the output to, 0 passed), 202 starts it; each 204 while it
   runs moves it to its next state (output off, on, low alarm, high alarm), the one after the last answers
   passed and ends it. The loop current follows the state: the off or on current of the current output mode,
   or an alarm level; outside the test, the output is on when the sensor state is the one sensOpMode switches on. */
#include "hart_device.h"

#include <pthread.h>
#include <string.h>
#include <time.h>

#define RC_SUCCESS 0
#define RC_INVALID_SELECTION 2
#define RC_TOO_LARGE 3
#define RC_TOO_SMALL 4
#define RC_TOO_FEW_DATA_BYTES 5
#define RC_INVALID_DATE 9
#define RC_LOWER_RANGE_TOO_HIGH 9
#define RC_LOWER_RANGE_TOO_LOW 10
#define RC_UPPER_RANGE_TOO_HIGH 11
#define RC_UPPER_RANGE_TOO_LOW 12
#define RC_RANGE_OUT_OF_LIMITS 13
#define RC_INVALID_UNITS 18
#define RC_INVALID_SPAN 29
#define RC_NOT_IMPLEMENTED 64

#define STATUS_CONFIG_CHANGED 0x40

#define CMD0_DATA_LEN 22

#define SENSOR_LOWER_LIMIT_KPA -100.0
#define SENSOR_UPPER_LIMIT_KPA 400.0

static pthread_mutex_t dev_lock = PTHREAD_MUTEX_INITIALIZER;

/* A device's state. Texts are kept as the device sends them (packed ASCII, or Latin-1 for the long tag). */
struct hart_device {
    unsigned char polling_address;
    unsigned char loop_current_mode;            /* 1: the loop current follows the PV */
    unsigned char expanded_device_type[2];
    unsigned char device_id[3];
    unsigned char manufacturer_id[2];
    unsigned char private_label_distributor[2];
    unsigned char universal_revision, device_revision, software_revision, hardware_revision;
    unsigned char physical_signaling, device_flags, request_preambles, response_preambles;
    unsigned char last_device_variable, device_profile;
    unsigned char tag[6];                       /* packed ASCII, 8 characters */
    unsigned char descriptor[12];               /* packed ASCII, 16 characters */
    unsigned char message[24];                  /* packed ASCII, 32 characters */
    unsigned char date[3];                      /* day, month, year - 1900 */
    unsigned char long_tag[32];                 /* ISO Latin-1, zero padded */
    unsigned char pv_unit;
    float upper_range_value, lower_range_value, damping;
    unsigned char alarm_selection, transfer_function, write_protect, analog_channel_flags;
    /* LT-2140 (level set; it keeps its alarm selection, range values and write protect above) */
    int level;
    unsigned char variable_codes[4];            /* PV, SV, TV, QV: 0 output state, 1 sensor state, 2 frequency, 3 temperature */
    unsigned char final_assembly_number[3];
    unsigned char model_type, model_number[16], upgrade_options, curr_out_mode, curr_out_op_mode;
    float custom_off_current, custom_on_current, high_alarm, low_alarm, high_saturation, low_saturation;
    unsigned char external_buttons, local_keys, loi_password;
    float sensor_state, dry_fork_frequency;
    unsigned char sensor_op_mode, media_density;
    float output_delay, fault_delay, frequency_alert_high, frequency_alert_low;
    unsigned char frequency_alert_mode;
    unsigned char scaled_units[32];
    float scaled_x1, scaled_x2, scaled_y1, scaled_y2, scaled_alert_high, scaled_alert_low;
    unsigned char scaled_alert_mode;
    unsigned short test_duration;               /* proof test duration, s */
    int proof_test;                             /* 0 not running, else the 204 polls the running test has answered + 1 */
    int config_changed;
    unsigned short config_change_counter;
    int initialized;
};

/* PT-301 and LT-2140; dev is the one the frame being answered addresses (set under dev_lock). */
static struct hart_device devices[2], *dev;

/* The output states a running proof test goes through, as 204 reports them: off, on, low alarm, high alarm. */
static const unsigned char PROOF_TEST_STATES[] = { 1, 2, 9, 10 };

/* Packs text (characters 0x20..0x5F, padded with spaces) into HART packed ASCII, 4 characters to 3 bytes. */
static void pack_ascii(const char *text, unsigned char *out, size_t out_len)
{
    size_t chars = out_len / 3 * 4, n = strlen(text), i;
    memset(out, 0, out_len);
    for (i = 0; i < chars; i++) {
        unsigned char c = i < n ? (unsigned char)text[i] : ' ';
        unsigned v = c & 0x3F;
        size_t bit = i * 6, byte = bit / 8, shift = bit % 8;
        /* the 6 bits go most significant first, possibly across two bytes */
        unsigned word = v << (10 - shift);
        out[byte] |= (unsigned char)(word >> 8);
        if (byte + 1 < out_len)
            out[byte + 1] |= (unsigned char)(word & 0xFF);
    }
}

/* LT-2140 as it leaves the factory: output state on the loop (PV code 0), 4 mA off / 20 mA on, NAMUR alarm and
   saturation levels, a dry sensor switching the output on when wet, no write protection, the proof test available
   (upgrade option bit value 2), a 60 s proof test. */
static void init_level_detector(void)
{
    dev = &devices[1];
    dev->level = 1;
    dev->polling_address = 1;
    dev->loop_current_mode = 1;
    dev->expanded_device_type[0] = 0x1A; dev->expanded_device_type[1] = 0x21;
    dev->device_id[0] = 0x21; dev->device_id[1] = 0x40; dev->device_id[2] = 0x01;
    dev->manufacturer_id[1] = 0x1A;
    dev->private_label_distributor[1] = 0x1A;
    dev->universal_revision = 7;
    dev->device_revision = dev->software_revision = dev->hardware_revision = 1;
    dev->request_preambles = dev->response_preambles = 5;
    dev->last_device_variable = 5;
    dev->device_profile = 1;
    pack_ascii("LT-2140", dev->tag, sizeof dev->tag);
    pack_ascii("SIM LEVEL", dev->descriptor, sizeof dev->descriptor);
    pack_ascii("VELLEDEX SIMULATED LEVEL DETECTOR", dev->message, sizeof dev->message);
    dev->date[0] = 15; dev->date[1] = 3; dev->date[2] = 124;
    memcpy(dev->long_tag, "Simulated level detector LT-2140", 32);
    dev->variable_codes[0] = 0; dev->variable_codes[1] = 1; dev->variable_codes[2] = 2; dev->variable_codes[3] = 3;
    dev->final_assembly_number[0] = 0x03; dev->final_assembly_number[1] = 0x43; dev->final_assembly_number[2] = 0xF1;   /* 214001 */
    dev->model_type = 0;                        /* not SIS */
    memcpy(dev->model_number, "2140H", 5);
    dev->upgrade_options = 2;
    dev->write_protect = 0;
    dev->curr_out_mode = 0;                     /* 4 mA off - 20 mA on */
    dev->curr_out_op_mode = 0;
    dev->custom_off_current = 6.0f; dev->custom_on_current = 18.0f;
    dev->alarm_selection = 0;                   /* high */
    dev->high_alarm = 22.5f; dev->low_alarm = 3.6f; dev->high_saturation = 20.5f; dev->low_saturation = 3.8f;
    dev->sensor_state = 0.0f;                   /* dry */
    dev->dry_fork_frequency = 1400.0f;
    dev->sensor_op_mode = 0;                    /* wet on */
    dev->output_delay = 1.0f; dev->fault_delay = 1.0f;
    dev->upper_range_value = 20.0f; dev->lower_range_value = 4.0f;
    dev->frequency_alert_high = 1500.0f; dev->frequency_alert_low = 1100.0f;
    memcpy(dev->scaled_units, "%", 1);
    dev->scaled_x1 = 1100.0f; dev->scaled_x2 = 1400.0f; dev->scaled_y1 = 0.0f; dev->scaled_y2 = 100.0f;
    dev->scaled_alert_high = 90.0f; dev->scaled_alert_low = 10.0f;
    dev->test_duration = 60;
    dev->initialized = 1;
}

static void init_devices(void)
{
    if (devices[0].initialized)
        return;
    dev = &devices[0];
    dev->polling_address = 0;
    dev->loop_current_mode = 1;
    dev->expanded_device_type[0] = 0x1A; dev->expanded_device_type[1] = 0x5E;
    dev->device_id[0] = 0x12; dev->device_id[1] = 0x34; dev->device_id[2] = 0x56;
    dev->manufacturer_id[0] = 0x00; dev->manufacturer_id[1] = 0x1A;
    dev->private_label_distributor[0] = 0x00; dev->private_label_distributor[1] = 0x1A;
    dev->universal_revision = 7;
    dev->device_revision = 1;
    dev->software_revision = 1;
    dev->hardware_revision = 1;
    dev->physical_signaling = 0;                 /* Bell 202 current */
    dev->device_flags = 0;
    dev->request_preambles = 5;
    dev->response_preambles = 5;
    dev->last_device_variable = 0;
    dev->device_profile = 1;                     /* HART process automation device */
    pack_ascii("PT-301", dev->tag, sizeof dev->tag);
    pack_ascii("SIM PRESSURE", dev->descriptor, sizeof dev->descriptor);
    pack_ascii("VELLEDEX SIMULATED HART DEVICE", dev->message, sizeof dev->message);
    dev->date[0] = 15; dev->date[1] = 3; dev->date[2] = 124;   /* 15 March 2024 */
    memset(dev->long_tag, 0, sizeof dev->long_tag);
    memcpy(dev->long_tag, "Simulated pressure PT-301", 25);
    dev->pv_unit = 12;                           /* kPa */
    dev->upper_range_value = 100.0f;
    dev->lower_range_value = 0.0f;
    dev->damping = 0.5f;
    dev->alarm_selection = 0;                    /* high */
    dev->transfer_function = 0;                  /* linear */
    dev->write_protect = 0;
    dev->analog_channel_flags = 0;
    dev->config_changed = 0;
    dev->config_change_counter = 0;
    dev->initialized = 1;
    init_level_detector();
}

/* The pressure: a slow triangle wave between 45 and 55 kPa, one period a minute. */
static float current_pv(void)
{
    struct timespec ts;
    double t, phase;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    t = (double)(ts.tv_sec % 60) + ts.tv_nsec / 1e9;
    phase = t < 30.0 ? t / 30.0 : (60.0 - t) / 30.0;
    return (float)(45.0 + 10.0 * phase);
}

static float percent_of_range(float pv)
{
    return (pv - dev->lower_range_value) / (dev->upper_range_value - dev->lower_range_value) * 100.0f;
}

static float loop_current(float pv)
{
    return dev->loop_current_mode ? 4.0f + 16.0f * percent_of_range(pv) / 100.0f : 4.0f;
}

static size_t put_float(unsigned char *p, float f)
{
    unsigned int u;
    memcpy(&u, &f, sizeof u);
    p[0] = (unsigned char)(u >> 24); p[1] = (unsigned char)(u >> 16);
    p[2] = (unsigned char)(u >> 8); p[3] = (unsigned char)u;
    return 4;
}

static float get_float(const unsigned char *p)
{
    unsigned int u = (unsigned int)p[0] << 24 | (unsigned int)p[1] << 16 | (unsigned int)p[2] << 8 | p[3];
    float f;
    memcpy(&f, &u, sizeof f);
    return f;
}

/* kPa in one unit of a HART pressure units code, 0 for a code the device does not know. */
static double kpa_per_unit(unsigned char unit)
{
    switch (unit) {
    case 6: return 6.894757;                    /* psi */
    case 7: return 100.0;                       /* bar */
    case 8: return 0.1;                         /* mbar */
    case 11: return 0.001;                      /* Pa */
    case 12: return 1.0;                        /* kPa */
    case 237: return 1000.0;                    /* MPa */
    default: return 0.0;
    }
}

/* Command 35's check of the range values (in kPa) against the sensor limits: a response code. */
static unsigned char check_range(double upper, double lower)
{
    int lower_high = lower > SENSOR_UPPER_LIMIT_KPA, lower_low = lower < SENSOR_LOWER_LIMIT_KPA;
    int upper_high = upper > SENSOR_UPPER_LIMIT_KPA, upper_low = upper < SENSOR_LOWER_LIMIT_KPA;
    if ((lower_high || lower_low) && (upper_high || upper_low)) return RC_RANGE_OUT_OF_LIMITS;
    if (lower_high) return RC_LOWER_RANGE_TOO_HIGH;
    if (lower_low) return RC_LOWER_RANGE_TOO_LOW;
    if (upper_high) return RC_UPPER_RANGE_TOO_HIGH;
    if (upper_low) return RC_UPPER_RANGE_TOO_LOW;
    if (upper == lower) return RC_INVALID_SPAN;
    return RC_SUCCESS;
}

static size_t put_identity(unsigned char *p)
{
    p[0] = 254;
    p[1] = dev->expanded_device_type[0]; p[2] = dev->expanded_device_type[1];
    p[3] = dev->request_preambles;
    p[4] = dev->universal_revision;
    p[5] = dev->device_revision;
    p[6] = dev->software_revision;
    p[7] = (unsigned char)((dev->hardware_revision << 3) | (dev->physical_signaling & 0x07));
    p[8] = dev->device_flags;
    memcpy(p + 9, dev->device_id, 3);
    p[12] = dev->response_preambles;
    p[13] = dev->last_device_variable;
    p[14] = (unsigned char)(dev->config_change_counter >> 8); p[15] = (unsigned char)dev->config_change_counter;
    p[16] = 0;                                  /* extended field device status */
    memcpy(p + 17, dev->manufacturer_id, 2);
    memcpy(p + 19, dev->private_label_distributor, 2);
    p[21] = dev->device_profile;
    return CMD0_DATA_LEN;
}

static void config_change(void)
{
    dev->config_changed = 1;
    dev->config_change_counter++;
}

static int valid_date(const unsigned char *d)
{
    return d[0] >= 1 && d[0] <= 31 && d[1] >= 1 && d[1] <= 12;
}

/* LT-2140's loop current: the off or on current of the current output mode (custom: its own currents) for an
   output state of 1 (off) or 2 (on), the alarm levels for 9 (low) and 10 (high). */
static float level_loop_current(void)
{
    static const float OFF[] = { 4.0f, 8.0f, 0.0f, 6.0f }, ON[] = { 20.0f, 16.0f, 0.0f, 14.0f };
    int custom = dev->curr_out_mode == 2, on = (dev->sensor_state >= 0.5f) == (dev->sensor_op_mode == 0);
    unsigned char state = dev->proof_test > 1 ? PROOF_TEST_STATES[dev->proof_test - 2] : on ? 2 : 1;
    switch (state) {
    case 9: return dev->low_alarm;
    case 10: return dev->high_alarm;
    case 2: return custom ? dev->custom_on_current : ON[dev->curr_out_mode & 3];
    default: return custom ? dev->custom_off_current : OFF[dev->curr_out_mode & 3];
    }
}

/* LT-2140's own commands; -2 for the ones both devices answer (run_command's switch), the rest not implemented. */
static int run_level_command(unsigned char cmd, const unsigned char *req, size_t req_len, unsigned char *data, unsigned char *rc)
{
    size_t n = 0;
    unsigned duration;

    switch (cmd) {
    case 0: case 11: case 12: case 13: case 20: case 21: case 38:
        return -2;
    case 3:
        return (int)put_float(data, level_loop_current());
    case 7:
        data[n++] = dev->polling_address;
        data[n++] = dev->loop_current_mode;
        return (int)n;
    case 16:
        memcpy(data, dev->final_assembly_number, 3);
        return 3;
    case 50:
        memcpy(data, dev->variable_codes, 4);
        return 4;
    case 128:
        data[n++] = dev->model_type;
        memcpy(data + n, dev->model_number, sizeof dev->model_number);
        n += sizeof dev->model_number;
        data[n++] = dev->upgrade_options;
        data[n++] = dev->write_protect;
        data[n++] = dev->curr_out_mode;
        data[n++] = dev->curr_out_op_mode;
        n += put_float(data + n, dev->custom_off_current);
        n += put_float(data + n, dev->custom_on_current);
        data[n++] = dev->alarm_selection;
        n += put_float(data + n, dev->high_alarm);
        n += put_float(data + n, dev->low_alarm);
        n += put_float(data + n, dev->high_saturation);
        n += put_float(data + n, dev->low_saturation);
        data[n++] = dev->external_buttons;
        data[n++] = dev->local_keys;
        data[n++] = dev->loi_password;
        return (int)n;
    case 129:
        n += put_float(data + n, dev->sensor_state);
        n += put_float(data + n, dev->dry_fork_frequency);
        data[n++] = dev->sensor_op_mode;
        data[n++] = dev->media_density;
        n += put_float(data + n, dev->output_delay);
        n += put_float(data + n, dev->fault_delay);
        n += put_float(data + n, dev->upper_range_value);
        n += put_float(data + n, dev->lower_range_value);
        n += put_float(data + n, dev->frequency_alert_high);
        n += put_float(data + n, dev->frequency_alert_low);
        data[n++] = dev->frequency_alert_mode;
        return (int)n;
    case 130:
        memcpy(data, dev->scaled_units, sizeof dev->scaled_units);
        n += sizeof dev->scaled_units;
        n += put_float(data + n, dev->scaled_x1);
        n += put_float(data + n, dev->scaled_x2);
        n += put_float(data + n, dev->scaled_y1);
        n += put_float(data + n, dev->scaled_y2);
        n += put_float(data + n, dev->scaled_alert_high);
        n += put_float(data + n, dev->scaled_alert_low);
        data[n++] = dev->scaled_alert_mode;
        return (int)n;
    case 132:
        if (req_len < 2) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        duration = (unsigned)req[0] << 8 | req[1];
        if (duration > 600) { *rc = RC_TOO_LARGE; return 0; }
        if (duration < 10) { *rc = RC_TOO_SMALL; return 0; }
        dev->test_duration = (unsigned short)duration;
        config_change();
        /* the reply is the duration, as 131's */
        /* fall through */
    case 131:
        data[n++] = (unsigned char)(dev->test_duration >> 8);
        data[n++] = (unsigned char)dev->test_duration;
        return (int)n;
    case 202:
        dev->proof_test = 1;
        return 0;
    case 204:
        data[n++] = (unsigned char)(dev->test_duration >> 8);
        data[n++] = (unsigned char)dev->test_duration;
        if (dev->proof_test == 0)
            data[n++] = 8;                      /* ready */
        else if (dev->proof_test > (int)sizeof PROOF_TEST_STATES) {
            data[n++] = 0;                      /* passed */
            dev->proof_test = 0;
        } else
            data[n++] = PROOF_TEST_STATES[dev->proof_test++ - 1];
        return (int)n;
    default:
        *rc = RC_NOT_IMPLEMENTED;
        return 0;
    }
}

/* Runs one command: fills data (the reply's data bytes after the two status bytes) and *rc.
   Returns the data length, or -1 when the device stays silent (a tag that is not its own). */
static int run_command(unsigned char cmd, const unsigned char *req, size_t req_len, unsigned char *data, unsigned char *rc)
{
    float pv = current_pv();
    size_t n = 0;
    int level_n;

    *rc = RC_SUCCESS;
    if (dev->level && (level_n = run_level_command(cmd, req, req_len, data, rc)) != -2)
        return level_n;
    switch (cmd) {
    case 0:
        return (int)put_identity(data);
    case 1:
        data[n++] = dev->pv_unit;
        n += put_float(data + n, pv);
        return (int)n;
    case 2:
        n += put_float(data + n, loop_current(pv));
        n += put_float(data + n, percent_of_range(pv));
        return (int)n;
    case 3:
        n += put_float(data + n, loop_current(pv));
        data[n++] = dev->pv_unit;
        n += put_float(data + n, pv);
        return (int)n;
    case 6:
        if (req_len < 1) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        if (req[0] > 63) { *rc = RC_INVALID_SELECTION; return 0; }
        dev->polling_address = req[0];
        /* without the loop current mode byte (older masters), address 0 keeps the current signalling */
        dev->loop_current_mode = req_len >= 2 ? (req[1] ? 1 : 0) : (req[0] == 0);
        config_change();
        data[n++] = dev->polling_address;
        data[n++] = dev->loop_current_mode;
        return (int)n;
    case 11:
        if (req_len < sizeof dev->tag) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        if (memcmp(req, dev->tag, sizeof dev->tag) != 0) return -1;
        return (int)put_identity(data);
    case 12:
        memcpy(data, dev->message, sizeof dev->message);
        return (int)sizeof dev->message;
    case 13:
        memcpy(data, dev->tag, 6);
        memcpy(data + 6, dev->descriptor, 12);
        memcpy(data + 18, dev->date, 3);
        return 21;
    case 15:
        data[n++] = dev->alarm_selection;
        data[n++] = dev->transfer_function;
        data[n++] = dev->pv_unit;
        n += put_float(data + n, dev->upper_range_value);
        n += put_float(data + n, dev->lower_range_value);
        n += put_float(data + n, dev->damping);
        data[n++] = dev->write_protect;
        data[n++] = 250;                        /* reserved */
        data[n++] = dev->analog_channel_flags;
        return (int)n;
    case 17:
        if (req_len < sizeof dev->message) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        memcpy(dev->message, req, sizeof dev->message);
        config_change();
        memcpy(data, dev->message, sizeof dev->message);
        return (int)sizeof dev->message;
    case 18:
        if (req_len < 21) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        if (!valid_date(req + 18)) { *rc = RC_INVALID_DATE; return 0; }
        memcpy(dev->tag, req, 6);
        memcpy(dev->descriptor, req + 6, 12);
        memcpy(dev->date, req + 18, 3);
        config_change();
        memcpy(data, req, 21);
        return 21;
    case 20:
        memcpy(data, dev->long_tag, sizeof dev->long_tag);
        return (int)sizeof dev->long_tag;
    case 21:
        if (req_len < sizeof dev->long_tag) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        if (memcmp(req, dev->long_tag, sizeof dev->long_tag) != 0) return -1;
        return (int)put_identity(data);
    case 22:
        if (req_len < sizeof dev->long_tag) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        memcpy(dev->long_tag, req, sizeof dev->long_tag);
        config_change();
        memcpy(data, dev->long_tag, sizeof dev->long_tag);
        return (int)sizeof dev->long_tag;
    case 35: {
        double factor, upper, lower;
        if (req_len < 9) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        factor = kpa_per_unit(req[0]);
        if (factor == 0.0) { *rc = RC_INVALID_UNITS; return 0; }
        upper = get_float(req + 1) * factor;
        lower = get_float(req + 5) * factor;
        *rc = check_range(upper, lower);
        if (*rc != RC_SUCCESS) return 0;
        dev->upper_range_value = (float)(upper / kpa_per_unit(dev->pv_unit));
        dev->lower_range_value = (float)(lower / kpa_per_unit(dev->pv_unit));
        config_change();
        data[n++] = dev->pv_unit;
        n += put_float(data + n, dev->upper_range_value);
        n += put_float(data + n, dev->lower_range_value);
        return (int)n;
    }
    case 38:
        dev->config_changed = 0;
        data[n++] = (unsigned char)(dev->config_change_counter >> 8);
        data[n++] = (unsigned char)dev->config_change_counter;
        return (int)n;
    case 44:
        if (req_len < 1) { *rc = RC_TOO_FEW_DATA_BYTES; return 0; }
        if (kpa_per_unit(req[0]) == 0.0) { *rc = RC_INVALID_SELECTION; return 0; }
        dev->pv_unit = req[0];
        config_change();
        data[n++] = dev->pv_unit;
        return (int)n;
    case 48:
        memset(data, 0, 9);                     /* device specific status 0..5, extended status, mode, standardized status 0 */
        return 9;
    default:
        *rc = RC_NOT_IMPLEMENTED;
        return 0;
    }
}

static int is_broadcast(const unsigned char *addr)
{
    return (addr[0] & 0x3F) == 0 && addr[1] == 0 && addr[2] == 0 && addr[3] == 0 && addr[4] == 0;
}

static int is_own_unique_address(const unsigned char *addr)
{
    return (addr[0] & 0x3F) == (dev->expanded_device_type[0] & 0x3F) && addr[1] == dev->expanded_device_type[1]
        && memcmp(addr + 2, dev->device_id, 3) == 0;
}

size_t hart_device_transact(const unsigned char *request, size_t len, unsigned char *reply, size_t cap)
{
    size_t i = 0, pos, addr_len, hdr_len, data_len, expansion, out, k;
    const unsigned char *addr;
    unsigned char delimiter, cmd, count, check = 0, rc, data[256];
    int long_frame, n;

    while (i < len && request[i] == 0xFF)
        i++;
    if (i >= len)
        return 0;
    delimiter = request[i];
    if ((delimiter & 0x07) != 0x02)             /* only a master's request (STX) is answered */
        return 0;
    long_frame = (delimiter & 0x80) != 0;
    expansion = (delimiter >> 5) & 0x03;
    addr_len = long_frame ? 5 : 1;
    hdr_len = 1 + addr_len + expansion + 2;     /* delimiter, address, expansion bytes, command, byte count */
    if (len - i < hdr_len + 1)
        return 0;
    count = request[i + hdr_len - 1];
    if (len - i < hdr_len + count + 1)
        return 0;
    for (pos = i; pos < i + hdr_len + count; pos++)
        check ^= request[pos];
    if (check != request[i + hdr_len + count])
        return 0;
    addr = request + i + 1;
    cmd = request[i + 1 + addr_len + expansion];

    pthread_mutex_lock(&dev_lock);
    init_devices();
    /* the first device the frame addresses that answers it (a broadcast 11 or 21 only the one whose tag it names) */
    for (n = -1, k = 0; n < 0 && k < sizeof devices / sizeof devices[0]; k++) {
        dev = &devices[k];
        if (long_frame ? is_own_unique_address(addr) || (is_broadcast(addr) && (cmd == 11 || cmd == 21))
                       : (addr[0] & 0x3F) == dev->polling_address)
            n = run_command(cmd, request + i + hdr_len, count, data, &rc);
    }
    if (n < 0) {
        pthread_mutex_unlock(&dev_lock);
        return 0;
    }
    data_len = (size_t)n;
    if (cap < hdr_len + 2 + data_len + 1) {
        pthread_mutex_unlock(&dev_lock);
        return 0;
    }

    out = 0;
    reply[out++] = (unsigned char)((delimiter & 0xF8) | 0x06);  /* ACK, same address form and expansion */
    memcpy(reply + out, addr, addr_len + expansion);
    reply[out] &= 0xBF;                         /* not in burst mode */
    out += addr_len + expansion;
    reply[out++] = cmd;
    reply[out++] = (unsigned char)(data_len + 2);
    reply[out++] = rc;
    reply[out++] = dev->config_changed ? STATUS_CONFIG_CHANGED : 0;
    memcpy(reply + out, data, data_len);
    out += data_len;
    pthread_mutex_unlock(&dev_lock);

    check = 0;
    for (pos = 0; pos < out; pos++)
        check ^= reply[pos];
    reply[out++] = check;
    return out;
}
