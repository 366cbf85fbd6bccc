/* Plain-C replacement of the game's native rules library "MahjongAuth" (the original cannot be had),
   written from its callers: LocalGameAgent.cs (imports), LocalGame.cs and MJMessageHelper.cs (use).
   Tiles: 0..8 the one suit (the only chows), 9..15 honours, 16 and 17 the two flowers.
   Wall: 66 tiles = 4 of each of 0..15 + one of each flower. Hands of 13, the dealer's 14th by GRAB.
   Actions (PLAERACTIONTYPE): CHI 0, PENG 1, MINGGANG 2, ANGANG 3, GRAB 4, THROW 5, TING 6.
   Robot answers (AI_ACTION_TYPE): PASS 0, DISCARD 1, CHOW 2, PUNG 3, KONG 4, READY 5, WIN 6.
   Fans (id name: when, points); g_getHuInfo writes out[1+id] = points, out[0] = the sum:
     1 平和   all four sets are chows               1
     2 碰碰和 all four sets are pungs/kongs         2  (not with 字一色)
     3 混一色 suit tiles and honours                2
     4 清一色 suit tiles only                       4
     5 字一色 honours only                          8
     6 门前清 no exposed meld (concealed kong ok)   1
     7 花牌   the seat drew a flower                1
   The C# adds 8/9/10 (tian/di/ren-hu), 79 self-draw, 88 tian-ting and 101 ting itself.
   The wall is shuffled with a xorshift PRNG seeded once from MAHJONG_SEED (if set) or the clock. */
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { CHI, PENG, MINGGANG, ANGANG, GRAB, THROW, TING };
enum { PASS, DISCARD, CHOW, PUNG, KONG, READY, WIN };
#define NT 18
#define NW 66

static struct {
    int wall[NW], wptr;
    int pub[NT];                 /* tiles both seats have seen: discards and exposed melds */
    int hand[2][NT];             /* concealed tiles */
    int mt[2][5], mv[2][5], nm[2]; /* melds: type (CHI..ANGANG), tile (chow: lowest) */
    int ting[2], ready[2], flow[2];
    int hu[2][NT], huOk[2];      /* the hand of the last successful g_checkHu */
} g;
static unsigned rng;

static unsigned rnd(void) { rng ^= rng << 13; rng ^= rng >> 17; rng ^= rng << 5; return rng; }
static int sum(const int *c, int n) { int s = 0; while (n--) s += c[n]; return s; }

/* can c (tiles 0..15) be split into sets plus one pair (if pair)? mode 0 any sets, 1 chows only, 2 pungs only */
static int dec(int *c, int pair, int mode)
{
    int i = 0, r = 0;
    while (i < 16 && !c[i]) i++;
    if (i == 16) return !pair;
    if (pair && c[i] >= 2) { c[i] -= 2; r = dec(c, 0, mode); c[i] += 2; if (r) return 1; }
    if (mode != 1 && c[i] >= 3) { c[i] -= 3; r = dec(c, pair, mode); c[i] += 3; if (r) return 1; }
    if (mode != 2 && i <= 6 && c[i + 1] && c[i + 2]) {
        c[i]--; c[i + 1]--; c[i + 2]--;
        r = dec(c, pair, mode);
        c[i]++; c[i + 1]++; c[i + 2]++;
    }
    return r;
}

static int isWin(int *c)
{
    int i;
    if (c[16] || c[17] || sum(c, 16) % 3 != 2) return 0;
    for (i = 0; i < 16; i++) if (c[i] > 4) return 0;
    return dec(c, 1, 0);
}

static int hasPung(int s, int t)
{
    int i;
    for (i = 0; i < g.nm[s]; i++) if (g.mt[s][i] == PENG && g.mv[s][i] == t) return 1;
    return 0;
}

/* fan points of seat s winning with concealed tiles c (a win) and its melds; pts[1..7] per fan id */
static int fans(int s, int *c, int *pts)
{
    int i, suit = 0, hon = 0, chows = 1, pungs = 1, open = 0, tot = 0;
    memset(pts, 0, 8 * sizeof(int));
    for (i = 0; i < 16; i++) if (c[i]) { if (i < 9) suit = 1; else hon = 1; }
    for (i = 0; i < g.nm[s]; i++) {
        if (g.mv[s][i] < 9) suit = 1; else hon = 1;
        if (g.mt[s][i] == CHI) pungs = 0; else chows = 0;
        if (g.mt[s][i] != ANGANG) open = 1;
    }
    if (!suit) pts[5] = 8;
    else {
        if (hon) pts[3] = 2; else pts[4] = 4;
        if (pungs && dec(c, 1, 2)) pts[2] = 2;
        else if (chows && dec(c, 1, 1)) pts[1] = 1;
    }
    if (!open) pts[6] = 1;
    pts[7] = g.flow[s] > 0;	/* one point, as FanLogic counts it */
    for (i = 1; i < 8; i++) tot += pts[i];
    return tot;
}

/* copies of t seat s (holding c) has not seen: not held, not discarded, not in an exposed meld or its own concealed kong */
static int unseen(int s, const int *c, int t)
{
    int i, n = 4 - c[t] - g.pub[t];
    for (i = 0; i < g.nm[s]; i++) if (g.mt[s][i] == ANGANG && g.mv[s][i] == t) n -= 4;
    return n < 0 ? 0 : n;
}

/* c holds 3n+2 tiles: after discarding d, f[w] = fans of a win on w (0 if none);
   returns the number of unseen winning tiles, -1 if the hand is not ready */
static int waits(int s, int *c, int d, int *f)
{
    int w, n = -1, u, p[8];
    c[d]--;
    for (w = 0; w < 16; w++) {
        f[w] = 0;
        u = unseen(s, c, w) - (w == d);
        c[w]++;
        if (isWin(c)) { f[w] = fans(s, c, p); n = (n < 0 ? 0 : n) + (u < 0 ? 0 : u); }
        c[w]--;
    }
    c[d]++;
    return n;
}

/* takes one t from the undealt part of the wall */
static int take(int t)
{
    int i;
    for (i = g.wptr; i < NW; i++)
        if (g.wall[i] == t) { g.wall[i] = g.wall[g.wptr]; g.wall[g.wptr++] = t; return 1; }
    return 0;
}

static void addMeld(int s, int type, int v)
{
    if (g.nm[s] < 5) { g.mt[s][g.nm[s]] = type; g.mv[s][g.nm[s]++] = v; }
}

int g_initGame(void)
{
    int i, j, t;
    const char *e;
    if (!rng) {
        e = getenv("MAHJONG_SEED");
        rng = e ? (unsigned)strtoul(e, 0, 10) : (unsigned)time(0) ^ ((unsigned)clock() << 16);
        if (!rng) rng = 0x9e3779b9u;
    }
    memset(&g, 0, sizeof g);
    for (i = 0; i < 64; i++) g.wall[i] = i / 4;
    g.wall[64] = 16; g.wall[65] = 17;
    for (i = NW - 1; i > 0; i--) { j = rnd() % (i + 1); t = g.wall[i]; g.wall[i] = g.wall[j]; g.wall[j] = t; }
    return 1;
}

void setHandPai(int seat)
{
    int i, t;
    seat &= 1;
    for (i = 0; i < 13 && g.wptr < NW; i++) {
        t = g.wall[g.wptr++];
        g.hand[seat][t]++;
        if (t >= 16) g.flow[seat]++;
    }
}

/* counts[18]: the seat's hand, taken out of the wall */
int g_initHands(int seat, int *counts)
{
    int t, k;
    seat &= 1;
    for (t = 0; t < NT; t++)
        for (k = 0; k < counts[t]; k++) {
            if (!take(t)) return 0;
            g.hand[seat][t]++;
            if (t >= 16) g.flow[seat]++;
        }
    return 1;
}

/* reconnect: tiles[0..17] counts, combos = count ints as (type, tile) pairs, type CHI..ANGANG, tile may be negative */
void g_initHandWithCombols(int seat, int *tiles, int *combos, int count)
{
    int i, k, t, v;
    seat &= 1;
    memset(g.hand[seat], 0, sizeof g.hand[seat]);
    g.nm[seat] = 0;
    for (t = 0; t < 16; t++)
        for (k = 0; k < tiles[t]; k++) { take(t); g.hand[seat][t]++; }
    g.flow[seat] = tiles[16] + tiles[17];
    for (i = 0; i + 1 < count; i += 2) {
        t = combos[i]; v = abs(combos[i + 1]);
        if (t < CHI || t > ANGANG || v > 15 || (t == CHI && v > 6)) continue;
        addMeld(seat, t, v);
        for (k = 0; k < (t >= MINGGANG ? 4 : 3); k++) {
            take(t == CHI ? v + k : v);
            if (t != ANGANG) g.pub[t == CHI ? v + k : v]++;
        }
    }
}

int g_getHandCards(int seat, int *out)
{
    memcpy(out, g.hand[seat & 1], NT * sizeof(int));
    return sum(out, NT);
}

int g_getAIHandCards(int seat, int *out)
{
    memcpy(out, g.hand[seat & 1], 16 * sizeof(int));
    return sum(out, 16);
}

void g_addPai(int seat, int tile)
{
    seat &= 1;
    g.huOk[seat] = 0;
    if (tile >= 0 && tile < NT) g.hand[seat][tile]++;
    if (tile >= 16 && tile < NT) g.flow[seat]++;
}

int g_checkCanGrab(int seat)
{
    return sum(g.hand[seat & 1], NT) % 3 == 1;
}

int g_playAction(int seat, int action, int *tile, int start)
{
    int i, t = *tile, *h;
    seat &= 1;
    h = g.hand[seat];
    g.huOk[seat] = 0;
    if (action == GRAB) {
        if (g.wptr >= NW) return 0;
        *tile = t = g.wall[g.wptr++];
        if (t >= 16) g.flow[seat]++;
        return 1;
    }
    if (action == TING) { g.ting[seat] = 1; return 1; }
    if (t < 0 || t >= NT) return 0;
    switch (action) {
    case THROW:
        if (!h[t]) return 0;
        h[t]--;
        if (t < 16) g.pub[t]++;
        return 1;
    case CHI:
        if (start < 0 || start > 6 || t < start || t > start + 2) return 0;
        for (i = start; i < start + 3; i++) if (i != t && !h[i]) return 0;
        for (i = start; i < start + 3; i++) if (i != t) { h[i]--; g.pub[i]++; }
        addMeld(seat, CHI, start);
        return 1;
    case PENG:
        if (t > 15 || h[t] < 2) return 0;
        h[t] -= 2; g.pub[t] += 2;
        break;
    case MINGGANG:
        if (t > 15 || !h[t]) return 0;
        if (h[t] < 3) {                        /* promote an own pung */
            for (i = 0; i < g.nm[seat]; i++)
                if (g.mt[seat][i] == PENG && g.mv[seat][i] == t) { h[t]--; g.pub[t]++; g.mt[seat][i] = MINGGANG; return 1; }
            return 0;
        }
        h[t] -= 3; g.pub[t] += 3;
        break;
    case ANGANG:
        if (t > 15 || h[t] < 4) return 0;
        h[t] -= 4;
        break;
    default:
        return 0;
    }
    addMeld(seat, action, t);
    return 1;
}

/* out[18] pre-filled by the caller: the lowest tile of each chow the discard makes */
int g_checkChi(int seat, int tile, int *out)
{
    int s, n = 0, *h;
    seat &= 1;
    h = g.hand[seat];
    if (g.ting[seat] || tile < 0 || tile > 8) return 0;
    for (s = tile - 2; s <= tile; s++)
        if (s >= 0 && s <= 6 && (s == tile || h[s]) && (s + 1 == tile || h[s + 1]) && (s + 2 == tile || h[s + 2]))
            out[n++] = s;
    return n > 0;
}

int g_checkPeng(int seat, int tile)
{
    seat &= 1;
    return !g.ting[seat] && tile >= 0 && tile < 16 && g.hand[seat][tile] >= 2;
}

/* tile: the other seat's discard, negated (as MJMessageHelper.combineRelationAction passes it) */
int g_checkGang(int seat, int tile)
{
    seat &= 1;
    tile = -tile;
    return !g.ting[seat] && tile >= 0 && tile < 16 && g.hand[seat][tile] >= 3;
}

/* out[6] pre-filled with -1: tiles the seat may kong on its turn (4 in hand, or 1 with an own pung) */
int g_checkAnGang(int seat, int *out)
{
    int t, n = 0, *h;
    seat &= 1;
    h = g.hand[seat];
    if (g.ting[seat] || sum(h, NT) % 3 != 2) return 0;
    for (t = 0; t < 16 && n < 6; t++)
        if (h[t] == 4 || (h[t] && hasPung(seat, t))) out[n++] = t;
    return n > 0;
}

/* 3n+2 hand: how many discards leave it ready (tile is not needed) */
int g_checkTing(int seat, int tile, int *total)
{
    int d, n = 0, f[16];
    (void)tile;
    seat &= 1;
    if (sum(g.hand[seat], NT) % 3 == 2)
        for (d = 0; d < 16; d++) if (g.hand[seat][d] && waits(seat, g.hand[seat], d, f) >= 0) n++;
    *total = n;
    return n > 0;
}

/* data[records*20]: per ready discard [discard, unseen winning tiles, fans of a win on tile 0..17] */
int g_getCallDataInfo(int seat, int *data, int records)
{
    int d, n, r = 0, f[16], *p;
    seat &= 1;
    if (records <= 0) return 0;
    memset(data, 0, records * 20 * sizeof(int));
    if (sum(g.hand[seat], NT) % 3 != 2) return 0;
    for (d = 0; d < 16 && r < records; d++) {
        if (!g.hand[seat][d] || (n = waits(seat, g.hand[seat], d, f)) < 0) continue;
        p = data + 20 * r++;
        p[0] = d; p[1] = n;
        memcpy(p + 2, f, sizeof f);
    }
    return r;
}

/* 3n+2: the hand as it is; 3n+1: the hand plus tile (a discard) */
int g_checkHu(int seat, int tile)
{
    int c[NT], m;
    seat &= 1;
    memcpy(c, g.hand[seat], sizeof c);
    m = sum(c, NT) % 3;
    if (m == 1 && tile >= 0 && tile < 16) c[tile]++;
    else if (m != 2) return 0;
    if (!isWin(c)) return 0;
    memcpy(g.hu[seat], c, sizeof c);
    g.huOk[seat] = 1;
    return 1;
}

/* out[129]: [0] total fan, [1+id] points of fan id */
void g_getHuInfo(int seat, int *out)
{
    int i, p[8];
    seat &= 1;
    memset(out, 0, 129 * sizeof(int));
    if (!g.huOk[seat] && !g_checkHu(seat, -1)) return;
    out[0] = fans(seat, g.hu[seat], p);
    for (i = 1; i < 8; i++) out[1 + i] = p[i];
}

int g_initRobot(int seat)
{
    g.ready[seat & 1] = 0;
    return 1;
}

/* how much tile t helps hand c (lower: discard first) */
static int keep(const int *c, int t)
{
    int u = c[t] >= 3 ? 30 : c[t] == 2 ? 15 : 0;
    if (t < 9) {
        u += (t == 0 || t == 8) ? 1 : 2;
        if (t > 0 && c[t - 1]) u += 8;
        if (t < 8 && c[t + 1]) u += 8;
        if (t > 1 && c[t - 2]) u += 4;
        if (t < 7 && c[t + 2]) u += 4;
    }
    return u;
}

/* 3n+2 hand c: READY with the discard leaving the most unseen winning tiles, else DISCARD the least useful tile */
static int choose(int s, int *c, int *tile)
{
    int d, n, best = 0, u, bu = 1 << 30, f[16];
    *tile = -1;
    for (d = 0; d < 16; d++) if (c[d] && (n = waits(s, c, d, f)) > best) { best = n; *tile = d; }
    if (*tile >= 0) return READY;
    for (d = 0; d < 16; d++) if (c[d] && (u = keep(c, d)) < bu) { bu = u; *tile = d; }
    return DISCARD;
}

/* type: GRAB (the robot drew tile, already in hand; -1 for the dealer's first turn) or THROW (the player
   discarded tile); CHI/PENG/MINGGANG are only told. out[5] = type, tile1, tile2, nextType, nextTile */
int g_doAIAction(int seat, int type, int tile, int *out)
{
    int c[NT], t, a, b, s, *h;
    seat &= 1;
    h = g.hand[seat];
    memcpy(c, h, sizeof c);
    out[0] = PASS; out[1] = out[2] = out[4] = -1; out[3] = PASS;
    if (type == GRAB) {
        if (isWin(c)) { out[0] = WIN; out[1] = tile; return 1; }
        if ((g.ting[seat] || g.ready[seat]) && tile >= 0 && tile < 16 && h[tile]) { out[0] = DISCARD; out[1] = tile; return 1; }
        if (!g.ting[seat] && !g.ready[seat])
            for (t = 0; t < 16; t++)
                if ((h[t] == 4 || (h[t] && hasPung(seat, t))) && rnd() % 2) { out[0] = KONG; out[1] = t; return 1; }
        out[0] = choose(seat, c, &out[1]);
        if (out[0] == READY) g.ready[seat] = 1;
        return 1;
    }
    if (type != THROW || tile < 0 || tile > 15) return 1;
    c[tile]++;
    if (isWin(c)) { out[0] = WIN; out[1] = tile; return 1; }
    c[tile]--;
    if (g.ting[seat] || g.ready[seat]) return 1;
    if (h[tile] == 2) {
        c[tile] -= 2;
        out[3] = choose(seat, c, &out[4]);
        c[tile] += 2;
        if (tile > 8 || out[3] == READY || ((tile == 0 || !h[tile - 1]) && (tile == 8 || !h[tile + 1]))) {
            out[0] = PUNG; out[1] = tile;
            if (out[3] == READY) g.ready[seat] = 1;
            return 1;
        }
    }
    for (s = tile - 2; s <= tile && tile < 9; s++) {     /* chow only when it makes the hand ready */
        if (s < 0 || s > 6) continue;
        a = s == tile ? s + 1 : s;
        b = s + 2 == tile ? s + 1 : s + 2;
        if (!h[a] || !h[b]) continue;
        c[a]--; c[b]--;
        t = choose(seat, c, &out[4]);
        c[a]++; c[b]++;
        if (t == READY) { out[0] = CHOW; out[1] = a; out[2] = b; out[3] = READY; g.ready[seat] = 1; return 1; }
    }
    out[3] = PASS; out[4] = -1;
    return 1;
}
