// Tells whether a parsed string value is acceptable.
public delegate bool StringChecker(string value);
