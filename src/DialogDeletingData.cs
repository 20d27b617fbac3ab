/*
 * GDPRController shows this during deletion and dismisses it on the 4499 reply.
 */
using UnityEngine;

public class DialogDeletingData : DialogController {

}
