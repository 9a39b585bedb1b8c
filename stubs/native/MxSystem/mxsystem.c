/* Stand-in for libMxSystem.so, the handheld's system library that reads the identity EEPROMs of
 * its boards over I2C. Here each board is a simulated 48-byte EEPROM:
 *   0 init id (u16 big-endian), 2 module id (u16 big-endian), 4 hw major/minor/build,
 *   7 serial number (12 chars), 19 production date "ddMMyyyyHHmmss" (14), 33 module serial (15).
 * Boards present: 86 (the CDB board) and 254 (the handheld's own board). The CDB board's module
 * id can be set with MXSYSTEM_CDB_MODULE_ID (7 = two boards, 23 = Orthrus board; default 23) and its
 * hardware version with MXSYSTEM_CDB_HW_VERSION ("major.minor.build", default "3.1.7"). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EEPROM_SIZE 48
#define ADDR_CDB 86
#define ADDR_OWN 254

static int fill_eeprom(uint8_t addr, uint8_t *e)
{
    unsigned modId, maj = 3, min = 1, bld = 7;
    const char *s;
    memset(e, 0, EEPROM_SIZE);
    if (addr == ADDR_CDB) {
        s = getenv("MXSYSTEM_CDB_MODULE_ID");
        modId = s ? (unsigned)strtoul(s, NULL, 0) : 23;
        s = getenv("MXSYSTEM_CDB_HW_VERSION");
        if (s) sscanf(s, "%u.%u.%u", &maj, &min, &bld);
    } else if (addr == ADDR_OWN) {
        modId = 1; maj = 2; min = 0; bld = 1;
    } else {
        return 0;
    }
    e[0] = 0x00; e[1] = addr;                       /* init id = the board's address */
    e[2] = (uint8_t)(modId >> 8); e[3] = (uint8_t)modId;
    e[4] = (uint8_t)maj; e[5] = (uint8_t)min; e[6] = (uint8_t)bld;
    char buf[16];
    snprintf(buf, sizeof buf, "SN%010u", (unsigned)addr * 1000u + modId);
    memcpy(e + 7, buf, 12);
    memcpy(e + 19, "15032024093000", 14);
    snprintf(buf, sizeof buf, "MOD%03u-%03u%05u", modId, maj * 100 + min * 10 + bld, (unsigned)addr);
    memcpy(e + 33, buf, 15);
    return 1;
}

uint32_t I2CModuleCheckMX(uint8_t addr)
{
    uint8_t e[EEPROM_SIZE];
    return fill_eeprom(addr, e) ? 0 : 1;
}

uint32_t I2CGetSystemInformationExMX(uint8_t addr, void *data, int len)
{
    uint8_t e[EEPROM_SIZE];
    if (!fill_eeprom(addr, e) || data == NULL || len < 0) return 1;
    memcpy(data, e, len < EEPROM_SIZE ? (size_t)len : EEPROM_SIZE);
    return 0;
}

uint32_t I2CReadDataMX(uint8_t addr, uint8_t start, uint8_t *data, int len)
{
    uint8_t e[EEPROM_SIZE];
    if (!fill_eeprom(addr, e) || data == NULL || len < 0 || start + len > EEPROM_SIZE) return 1;
    memcpy(data, e + start, (size_t)len);
    return 0;
}
