/* Stand-in of the host's native render-kit functions that 009's SubNodeControl calls: each
   "sub-node control" is a plain record that keeps the values set on it and answers them back.
   A null control is ignored (getters answer defaults). Strings are UTF-16, as the host's. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { unsigned char bytes[16]; } guid_t;

typedef struct {
  void *hwnd, *font;
  uint16_t *slot_name;
  int check_enabled, show_check, check, show_amount, amount_varies, amount_enabled, background, width, height, parent_count;
  double amount;
  guid_t parent;
} sub_node_ctrl;

static uint16_t *copy16(const uint16_t *s)
{
  size_t n = 0;
  while (s && s[n]) n++;
  uint16_t *r = malloc((n + 1) * sizeof(uint16_t));
  if (n) memcpy(r, s, n * sizeof(uint16_t));
  r[n] = 0;
  return r;
}

void *CRhRdkSubNodeCtrl_Create(void *hwnd)
{
  sub_node_ctrl *c = calloc(1, sizeof(sub_node_ctrl));
  c->hwnd = hwnd;
  c->amount = 1.0;
  c->slot_name = copy16(0);
  return c;
}

void CRhRdkSubNodeCtrl_Delete(sub_node_ctrl *c) { if (c) { free(c->slot_name); free(c); } }

void CRhRdkSubNodeCtrl_SetChildSlotName(sub_node_ctrl *c, const uint16_t *name) { if (c) { free(c->slot_name); c->slot_name = copy16(name); } }
/* holder: a slot for a pointer to a malloc'd UTF-16 copy (see stubs/HostSdk StringHolder) */
void CRhRdkSubNodeCtrl_ChildSlotName(sub_node_ctrl *c, uint16_t **holder) { if (c && holder) *holder = copy16(c->slot_name); }

void CRhRdkSubNodeCtrl_SetCheckEnabled(sub_node_ctrl *c, int b) { if (c) c->check_enabled = b; }
int CRhRdkSubNodeCtrl_CheckEnabled(sub_node_ctrl *c) { return c ? c->check_enabled : 0; }
void CRhRdkSubNodeCtrl_ShowCheck(sub_node_ctrl *c, int b) { if (c) c->show_check = b; }
void CRhRdkSubNodeCtrl_SetCheck(sub_node_ctrl *c, int check) { if (c) c->check = check; }
int CRhRdkSubNodeCtrl_GetCheck(sub_node_ctrl *c) { return c ? c->check : 0; }

void CRhRdkSubNodeCtrl_ShowAmount(sub_node_ctrl *c, int b) { if (c) c->show_amount = b; }
void CRhRdkSubNodeCtrl_SetAmount(sub_node_ctrl *c, double amount) { if (c) c->amount = amount; }
double CRhRdkSubNodeCtrl_GetAmount(sub_node_ctrl *c) { return c ? c->amount : 0.0; }
void CRhRdkSubNodeCtrl_SetAmountVaries(sub_node_ctrl *c, int b) { if (c) c->amount_varies = b; }
int CRhRdkSubNodeCtrl_AmountVaries(sub_node_ctrl *c) { return c ? c->amount_varies : 0; }
void CRhRdkSubNodeCtrl_SetAmountEnabled(sub_node_ctrl *c, int b) { if (c) c->amount_enabled = b; }
int CRhRdkSubNodeCtrl_AmountEnabled(sub_node_ctrl *c) { return c ? c->amount_enabled : 0; }

void CRhRdkSubNodeCtrl_SetControlFont(sub_node_ctrl *c, void *font) { if (c) c->font = font; }
void *CRhRdkSubNodeCtrl_GetControlFont(sub_node_ctrl *c) { return c ? c->font : 0; }

int Rdk_ContentUiBackgroundColor(void) { return (int)0xFFF0F0F0u; }
void CRhRdkSubNodeCtrl_SetBackgroundColor(sub_node_ctrl *c, int argb) { if (c) c->background = argb; }
/* no GDI here: there is no brush to hand out */
void *CRhRdkSubNodeCtrl_GetBackgroundBrush(sub_node_ctrl *c) { return 0; }

void CRhRdkSubNodeCtrl_OnSizeChanged(sub_node_ctrl *c, int w, int h) { if (c) { c->width = w; c->height = h; } }

guid_t CRhRdkSubNodeCtrl_ParentInstanceId(sub_node_ctrl *c) { guid_t none = {{0}}; return c ? c->parent : none; }
void CRhRdkSubNodeCtrl_SetParentInstanceId(sub_node_ctrl *c, guid_t id) { if (c) { c->parent = id; c->parent_count = 1; } }
/* several parents: the first one is the parent, and the slot varies across them */
void CRhRdkSubNodeCtrl_SetParentInstanceIdList(sub_node_ctrl *c, int count, const guid_t *ids)
{
  if (!c) return;
  c->parent_count = count;
  if (count > 0 && ids) c->parent = ids[0];
}
int CRhRdkSubNodeCtrl_Varies(sub_node_ctrl *c) { return c ? c->parent_count > 1 : 0; }
