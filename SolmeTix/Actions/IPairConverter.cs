/*
 * Turns an argument of type D into a Pair of A1 and A2.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions {
    internal interface IPairConverter<A1, A2, D> {
        Pair<A1, A2> Convert(D args);
    }
}
