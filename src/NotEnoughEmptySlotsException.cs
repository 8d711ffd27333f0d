/*
 * An exception with a fixed message for a bag short of empty slots.
 */
using System;

public class NotEnoughEmptySlotsException : Exception {
    public NotEnoughEmptySlotsException() : base("Not enough empty slots in the bag") {
    }
}
