/* Part of the libSerialComm stand-in: the simulated CDB board behind the link. */
#ifndef CDBBOARD_H
#define CDBBOARD_H
#include <stdint.h>

#define CDB_MAX_MSG 1024

/* Answers one request; returns the length of the confirmation written to rsp (0: unknown signal).
 * stateChanged is set when the board's state changed (it then announces it after the confirmation). */
int cdb_board_request(uint8_t client, const uint8_t *req, uint16_t len, uint8_t typePos, uint8_t *rsp, int rspMax, int *stateChanged);
/* The link came up: the board restarts its transfer state. */
void cdb_board_link_up(uint8_t client);
/* Sends the board's current state as a status indication. */
void cdb_board_announce(uint8_t client);
/* Delivers an unsolicited message to the host (serialcomm.c). */
void sc_push_indication(uint8_t client, const uint8_t *msg, uint16_t len);

#endif
