// Stands in for the Android host app: the generated resource ids com.jalmedex.card.solitairefree.R$mipmap.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.solitairefree.R$mipmap")]
    internal class R_mipmap {
        public static int ic_launcher = 0x7f0d0000;
    }
}
